/*
 * Checks the in-match options menu. Escape toggles it, its sliders show their values and recolour
 * the tile outline, and the choices are read back when the Game scene loads again.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionsTests : MatchTest
{
    [Fact]
    public void EscapeOpensAndClosesTheOptionsOverTheMatch()
    {
        Do("key Escape");
        Assert.True(Active("Options Menu"));
        Do("key Escape");
        Assert.False(Active("Options Menu"));
    }

    [Fact]
    public void OptionsShowTheirValuesReachTheOutlineAndAreSavedAndLoaded()
    {
        Do("key Escape", "slide SFX Volume 40", "slide Outline Red 0.25", "click Outline Selected Tile");
        Assert.Equal("40", Text("SFX Volume Text"));
        Assert.Equal("0.25", Text("Outline Red Text"));
        Assert.Equal(0.25f, Find<Image>("Outline Example").color.r);

        Do("key Escape");
        SpriteRenderer outline = Find<SpriteRenderer>("Selected Tile Outline");
        Assert.False(outline.enabled);
        Assert.Equal(0.25f, outline.color.r);
        float alpha = outline.color.a;
        // The outline's alpha keeps changing from frame to frame even while the outline is
        // switched off.
        Frames(1);
        Assert.NotEqual(alpha, outline.color.a);

        // Overwriting the statics before reloading shows the values come from storage. The
        // slider's 40 is read back as 0.4.
        OptionsMenu.SFXVolume = 1;
        OptionsMenu.SelectedTileOutlineEnabled = true;
        Load("Game");
        Assert.Equal(0.4f, OptionsMenu.SFXVolume, 3);
        Assert.False(OptionsMenu.SelectedTileOutlineEnabled);
        Assert.Equal(0.25f, Find<SpriteRenderer>("Selected Tile Outline").color.r);
    }
}
