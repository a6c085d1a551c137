/*
 * Drives whole matches through typed inputs and checks turns, scoring and reset. The board has 64
 * tiles numbered row by row, eight to a row, so tile 20 is row 2, column 4. Board() returns one
 * character per tile.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchTests : MatchTest
{
    [Fact]
    public void PlayersTakeTurnsOnFreeTilesOnceTheBoardHasAppeared()
    {
        Load("Game");
        GameManager game = Object.FindAnyObjectByType<GameManager>();
        // Clicks are ignored while the board is still appearing, so tile 0 stays empty until the
        // grid stops animating.
        Do("tile 0");
        Assert.False(game.Cells[0].Counter);
        Until(() => !Object.FindAnyObjectByType<TileGrid>().IsAnimating);

        // Circle's click on the taken tile 0 is ignored and does not pass the turn, so Circle then
        // takes 1 and Cross moves next.
        Do("tile 0", "tile 0", "tile 1");
        Assert.Equal("Cross", game.Cells[0].Counter.Owner.Name);
        Assert.Equal("Circle", game.Cells[1].Counter.Owner.Name);
        Assert.Same(game.Cross, game.WhoseTurnIsIt);
    }

    [Fact]
    public void LinesOfFourScoreTheirLengthInEveryDirectionThenAllCountersAreInactive()
    {
        // Cross plays 0, 1, 2 and 3 between Circle's 16, 17 and 40, which completes row 0 for a
        // score of 4.
        Play(0, 16, 1, 17, 2, 40, 3);
        Assert.Equal("4", Text("Cross Score"));
        Assert.Equal("Cross Highlighted", Game.Cells[0].Counter.GetComponent<SpriteRenderer>().sprite.name);
        Assert.StartsWith("xxxx............oo", Board());

        // Column, diagonal and anti-diagonal lines that each end at tile 20.
        foreach (int[] crosses in new[] { new[] { 4, 12, 28 }, new[] { 2, 11, 29 }, new[] { 6, 13, 27 } })
        {
            Do("click Reset");
            // Cross's last counter, at 20, completes each line, while Circle's moves stay on the
            // bottom row.
            Play(crosses[0], 60, crosses[1], 62, crosses[2], 58, 20);
            Assert.Equal("4", Text("Cross Score"));
        }
    }

    [Fact]
    public void ThreeInALineScoreNothingAndEndingAnotherPlayersLineScoresOne()
    {
        Play(0, 8, 1, 9, 2);
        Assert.Equal("0", Text("Cross Score"));
        // Cross holds 0, 1 and 2. Circle's counter at 3 closes off that three, earning Circle one
        // point while Cross stays at 0.
        Play(3);
        Assert.Equal("1", Text("Circle Score"));
        Assert.Equal("0", Text("Cross Score"));
    }

    [Fact]
    public void TwoLinesAtOnceScoreAStreakBonusAndAGapBreaksALine()
    {
        // Cross's counter at 3 completes row 0 and column 3 (3, 11, 19, 27) at once: 4 + 4 for the
        // lines plus 1 for the streak gives 9.
        Play(0, 40, 1, 42, 2, 44, 11, 46, 19, 60, 27, 62, 3);
        Assert.Equal("9", Text("Cross Score"));

        // Column 1 now holds Cross's inactive counter at 1 and Circle's at 17: Cross's 9, 25, 33 and 41 are split.
        Play(17, 9, 50, 25, 52, 33, 54, 41);
        Assert.Equal("9", Text("Cross Score"));
    }

    [Fact]
    public void ResetClearsTheMatchAndMainMenuGoesBack()
    {
        Play(0, 8, 1, 9, 2, 10, 3);
        Do("click Bomb Mutator");
        Object.FindAnyObjectByType<MutatorNamespace.BombMutator>().GenerateCounters();
        // Fling lands in Circle's slot 2, which is checked as emptied after Reset.
        Game.Circle.CollectPowerUp(Object.FindAnyObjectByType<MutatorNamespace.FlingMutator>());

        Do("click Reset");
        Assert.Equal(new string('.', 64), Board());
        Assert.Equal("0", Text("Cross Score"));
        Assert.Same(Game.Cross, Game.WhoseTurnIsIt);
        Assert.Null(Game.Circle.PowerUps[2]);

        Do("click Main Menu");
        Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
    }
}
