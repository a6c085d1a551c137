/*
 * Plays matches with mutators switched on and checks the power-ups they grant: the bomb, the
 * selection wheel, Bridge Gap and Fling. The bomb tests go through Collect, which spawns pickups
 * for the player to move to take. The others hand a power-up over with CollectPowerUp and select
 * it by slot: 0 for Bridge Gap, 2 for Fling.
 */
using System;
using MutatorNamespace;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PowerUpTests : MatchTest
{
    private readonly BombMutator bomb;

    public PowerUpTests() => bomb = Object.FindAnyObjectByType<BombMutator>();

    /// <summary>The player whose turn it is puts a counter on a pickup of the switched-on mutator, then the other player
    /// plays the last free tile.</summary>
    private void Collect(Mutator mutator)
    {
        mutator.GenerateCounters();
        // A pickup is the first cell whose counter has a PowerUpIndex of 0 or more. The second
        // index is the highest-numbered empty tile.
        Play(Array.FindIndex(Game.Cells, cell => cell.Counter && cell.Counter.PowerUpIndex >= 0), Array.FindLastIndex(Game.Cells, cell => !cell.Counter));
    }

    [Fact]
    public void TheBombClearsATileAndTheFourNextToItEvenAtTheEdgeAndIsUsedUp()
    {
        Do("click Bomb Mutator");
        // Cross holds 0, 8 and 10 and Circle holds 1, 9 and 17, so tile 9 is occupied on all four
        // sides.
        Play(0, 1, 8, 9, 10, 17);
        Collect(bomb);
        Assert.True(Game.Cross.CanBomb);
        Do("click Power-Ups", "click Bomb Option");
        // Tile 40 turns white while the bomb is selected and goes back to grey once it is used.
        Assert.Equal(Color.white, Game.Cells[40].GetComponent<SpriteRenderer>().color);

        // The bomb on 9 clears 9 along with 1, 8, 10 and 17, whoever owns them, while the diagonal
        // neighbour 0 stays.
        Play(9);
        Assert.True(Game.Cells[0].Counter);
        Assert.All(new[] { 1, 8, 9, 10, 17 }, tile => Assert.False(Game.Cells[tile].Counter));
        Assert.Contains($"Bomb Sound at volume {OptionsMenu.SFXVolume:0.##}", AudioSource.Played);
        Assert.False(Game.Cross.CanBomb);
        Assert.Null(Game.Cross.SelectedPowerUp);
        Assert.Equal(Color.grey, Game.Cells[40].GetComponent<SpriteRenderer>().color);

        Play(1, 8);
        Collect(bomb);
        Do("click Power-Ups", "click Bomb Option");
        // At the corner tile 0 only 1 and 8 are neighbours, and the sides off the board are
        // skipped.
        Play(0);
        Assert.All(new[] { 0, 1, 8 }, tile => Assert.False(Game.Cells[tile].Counter));

        Collect(bomb);
        bomb.GenerateCounters();
        // Switching the mutator off takes back the collected bomb and removes the pickups just
        // generated.
        Do("click Bomb Mutator");
        Assert.False(Game.Cross.CanBomb);
        Assert.DoesNotContain(Game.Cells, cell => cell.Counter && cell.Counter.PowerUpIndex >= 0);
    }

    [Fact]
    public void TheWheelOffersOnlyThePowerUpsThatThePlayerWhoseTurnItIsHolds()
    {
        Do("click Bomb Mutator");
        Collect(bomb);
        // After Collect it is Cross's turn. Cross plays 5, so the wheel opens for Circle, who
        // holds no bomb.
        Play(5);
        Do("click Power-Ups");
        Assert.False(Find<Button>("Bomb Option").interactable);
        Assert.Equal("Circle", Find<Image>("Back Image").sprite.name);

        Play(6);
        Do("click Power-Ups");
        Assert.True(Find<Button>("Bomb Option").interactable);
        Assert.False(Find<Button>("Fling Option").interactable);
        Assert.Equal("Cross", Find<Image>("Back Image").sprite.name);
        Do("click Bomb Option");
        Assert.False(Active("Selection Wheel"));
        Assert.Same(bomb, Game.Cross.SelectedPowerUp);
        Assert.Equal("Bomb", Find<Image>("Cursor Helper Icon").sprite.name);
    }

    [Fact]
    public void BridgeGapPutsTheCounterOnAGapOnlyAndScoresThere()
    {
        // Cross scores row 0, making every counter a gap; Cross then lines up 16, 24, 32 under Circle's gap at 8.
        Play(0, 8, 1, 9, 2, 10, 3, 63, 16, 61, 24, 59, 32, 57);
        Do("click Bridge Gap Mutator");
        Game.Cross.CollectPowerUp(Object.FindAnyObjectByType<BridgeGapMutator>());
        Game.Cross.SelectPowerUp(0);

        // Neither the free tile 40 nor Cross's own counter at 16 is a gap, so both clicks are
        // refused and the turn stays with Cross.
        Do("tile 40", "tile 16");
        Assert.Same(Game.Cross, Game.WhoseTurnIsIt);
        Play(8);
        Assert.Equal("Cross", Game.Cells[8].Counter.Owner.Name);
        // The 8 is 4 from row 0 plus 4 for 8, 16, 24 and 32.
        Assert.Equal("8", Text("Cross Score"));
        Assert.Null(Game.Cross.PowerUps[0]);
    }

    [Fact]
    public void FlingSendsAnActiveCounterToAFreeTileOverAFewFrames()
    {
        Play(0, 8, 1, 9, 2, 10, 3, 20, 30);
        Do("click Fling Mutator");
        Game.Circle.CollectPowerUp(Object.FindAnyObjectByType<FlingMutator>());
        Game.Circle.SelectPowerUp(2);
        Counter flung = Game.Cells[30].Counter;

        // Circle's pick must be an active counter: the inactive one at 0 and the empty tile 40 are
        // both refused.
        Do("tile 0", "tile 40");
        Assert.Same(Game.Circle, Game.WhoseTurnIsIt);
        Do("tile 30");
        Assert.True(Counter.AreAnyCountersMoving);
        Until(() => Game.WhoseTurnIsIt == Game.Cross);
        Assert.False(Game.Cells[30].Counter);
        Assert.Same(flung, flung.ParentTile.Counter);
        Assert.True(flung.IsActive.Value);
        Assert.Null(Game.Circle.SelectedPowerUp);
    }
}
