/*
 * These tests drive the game through a Game harness: pressing a shape slot, moving it over board
 * cells, releasing it and running commands, then reading board rows, slots and the on-screen text.
 * Each board cell reads as one character: '.' and ':' for the empty tiling, '#' once filled, and,
 * while a shape is held, '+' or 'x' on the cells under it. Slot 1, 2 and 3 hold the offered
 * shapes.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Interactive;
using Manager;
using Utils;
using Xunit;

// The engine stand-in's state is static, as the engine's is: one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Shapes are lists of (column, row) offsets; this one is three cells side by side.
    /// </summary>
    private static readonly (int, int)[] Line = { (0, 0), (1, 0), (2, 0) };
    private static readonly (int, int)[] Column = { (0, 0), (0, 1), (0, 2) };
    /// <summary>
    /// Nine cells in a 3x3 block: i = 5 gives (5 % 3, 5 / 3) = (2, 1).
    /// </summary>
    private static readonly (int, int)[] Square = Enumerable.Range(0, 9).Select(i => (i % 3, i / 3)).ToArray();

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own prefs file path and
    /// starts with no saved best score.
    /// </summary>
    public GameTests() =>
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));

    /// <summary>
    /// Four copies of the same shape are passed to the game.
    /// </summary>
    private static Game Play(params (int, int)[] shape) => new(Enumerable.Repeat(shape, 4).ToArray());

    private static void Hold(Game game, int slot, int column, int row)
    {
        // Press must report a shape in the slot, or the test stops here.
        Assert.True(game.Press(slot));
        game.MoveTo(column, row);
    }

    private static void Place(Game game, int slot, int column, int row)
    {
        Hold(game, slot, column, row);
        game.Release();
    }

    /// <summary>
    /// A row is nine characters, one per column 0 to 8.
    /// </summary>
    private static string Row(Game game, int row) => new(Enumerable.Range(0, 9).Select(column => game.Cell(column, row)).ToArray());

    /// <summary>
    /// Counts '#' over all 81 cells.
    /// </summary>
    private static int Filled(Game game) => Enumerable.Range(0, 9).Sum(row => Row(game, row).Count(c => c == '#'));

    [Fact]
    public void StartShowsTheTiledBoardThreeShapesAndScoreZero()
    {
        var game = new Game();

        // Empty 3x3 blocks alternate between '.' and ':', so row 0 and row 4 show the pattern
        // shifted by one block.
        Assert.Equal("...:::...", Row(game, 0));
        Assert.Equal(":::...:::", Row(game, 4));
        Assert.All(new[] { 1, 2, 3 }, slot => Assert.NotNull(game.Slot(slot)));
        Assert.Equal("Score: 0", game.ScreenText);
    }

    [Fact]
    public void CheckOnTheStartingBoardFindsAShapeThatFits()
    {
        var game = new Game();
        game.Execute("check");
        Assert.Equal("Score: 0", game.ScreenText);
    }

    [Fact]
    public void ADropThatFitsFillsItsCellsAndScoresOneACell()
    {
        var game = Play(Line);
        // Whole tiles, and half over the next row on the way, so each shape cell enters a board cell
        // before it leaves the one before.
        foreach (var box in GameManager.Instance.MapGenerator.gameObject.GetComponentsInChildren<UnityEngine.BoxCollider2D>())
            box.size = new(1, 1);
        Hold(game, 1, 0, 1);
        game.MoveTo(0, 0.5f);
        game.MoveTo(0, 0);
        // The held line shows '+' on the three cells it would fill; nothing is filled until
        // release.
        Assert.Equal("+++:::...", Row(game, 0));

        game.Release();
        Assert.Equal("###:::...", Row(game, 0));
        Assert.Equal("Score: 3", game.ScreenText);
        Assert.Null(game.Slot(1));
    }

    [Fact]
    public void ADropOffTheBoardOrOverAFilledCellFillsNothing()
    {
        var game = Play(Line);
        // A line at column 7 needs columns 7 to 9, and column 9 is off the board, so its two board
        // cells show 'x'.
        Hold(game, 1, 7, 0);
        Assert.Equal("...:::.xx", Row(game, 0));
        game.Release();
        Assert.Equal(0, Filled(game));
        Assert.Equal("Score: 0", game.ScreenText);
        Assert.NotNull(game.Slot(1));

        Place(game, 2, 0, 0);
        Hold(game, 3, 2, 0);
        // Column 2 is already '#', so only the other two cells of the held line show 'x'.
        Assert.Equal("###xx:...", Row(game, 0));
        game.Release();
        Assert.Equal(3, Filled(game));
        Assert.Equal("Score: 3", game.ScreenText);
        Assert.NotNull(game.Slot(3));
    }

    [Fact]
    public void ADroppedShapeKeepsNoTargetForItsNextDrag()
    {
        // Row 0 filled one cell at a time: the cells that the row's clear frees were the last
        // targets of every shape but the one that completed it, and those are the next three.
        var game = Play((0, 0));
        // Nine single cells score 9, the cleared row scores 9 more, and the extra placement brings
        // it to 19.
        for (var column = 0; column < 9; column++) Place(game, column % 3 + 1, column, 0);
        Place(game, 1, 4, 0);

        // Slot 2 lies straight below column 4, so its cell meets no board cell before the filled one.
        Hold(game, 2, 4, 0);
        game.Release();
        Assert.NotNull(game.Slot(2));
        Assert.Equal("Score: 19", game.ScreenText);
    }

    [Theory]
    [InlineData("row", 3, 0, 6, 0)]
    [InlineData("column", 0, 3, 0, 6)]
    [InlineData("block", 0, 1, 0, 2)]
    public void AFullRowColumnOrBlockClearsAndScoresItsCells(string group, int column2, int row2, int column3, int row3)
    {
        // Lines at columns 0, 3, 6 fill row 0; columns at rows 0, 3, 6 fill column 0; lines at
        // rows 0, 1, 2 fill the top-left block.
        var game = Play(group == "column" ? Column : Line);
        Place(game, 1, 0, 0);
        Place(game, 2, column2, row2);
        Place(game, 3, column3, row3);

        Assert.Equal(0, Filled(game));
        // Nine cells placed plus nine cleared give 18.
        Assert.Equal("Score: 18", game.ScreenText);
    }

    [Fact]
    public void PlacingAllThreeShapesBringsThreeNewOnes()
    {
        var game = Play(Line);
        Place(game, 1, 0, 0);
        Place(game, 2, 0, 2);
        // A used slot stays empty until all three shapes are placed.
        Assert.Null(game.Slot(2));

        Place(game, 3, 0, 4);
        Assert.All(new[] { 1, 2, 3 }, slot => Assert.NotNull(game.Slot(slot)));
    }

    // Squares at these corners leave no free 3x3 window and fill no row, column or block.
    private static Game PlayUntilNoSquareFits()
    {
        var game = Play(Square);
        // Four 3x3 squares of 9 cells each give the score of 36.
        foreach (var (slot, column, row) in new[] { (1, 1, 1), (2, 5, 1), (3, 1, 5), (1, 5, 5) }) Place(game, slot, column, row);
        return game;
    }

    [Fact]
    public void GameOverWhenNoShapeFitsShowsANewRecordOnlyWhenTheBestIsBeaten()
    {
        Assert.Equal("Game over. Score: 36  Best: 36  New record!", PlayUntilNoSquareFits().ScreenText);
        // Both games share one prefs file, so the second game only ties the saved best of 36 and
        // shows no record.
        Assert.Equal("Game over. Score: 36  Best: 36", PlayUntilNoSquareFits().ScreenText);
    }

    [Fact]
    public void SurrenderShowsTheGameOverScreenWithTheScoreSaved()
    {
        var game = Play(Line);
        Place(game, 1, 0, 0);
        game.Execute("surrender");

        Assert.Equal("Game over. Score: 3  Best: 3  New record!", game.ScreenText);
        // A new Game reads the saved best back, showing the surrendered score was stored.
        new Game();
        Assert.Equal(3, ScoreManager.Instance.Max);
    }

    [Fact]
    public void TryAgainStartsAnEmptyBoardWithScoreZeroAndThreeShapes()
    {
        var game = PlayUntilNoSquareFits();
        game.Execute("retry");

        Assert.Equal("Score: 0", game.ScreenText);
        Assert.Equal(0, Filled(game));
        Assert.All(new[] { 1, 2, 3 }, slot => Assert.NotNull(game.Slot(slot)));
        game.Execute("check");
        Assert.Equal("Score: 0", game.ScreenText);
    }

    [Fact]
    public void CheckAvailableDropCountsAFittingPlacementButNotOneThatWrapsOrIsTaken()
    {
        Play(Line);
        var shape = UnityEngine.Object.FindObjectOfType<Draggable>();
        var free = GameManager.Instance.MapGenerator.AvailableIndexList;

        // Free cells are listed by index; 6, 7, 8 are the last three cells of row 0.
        free.Clear();
        free.AddRange(new[] { 6, 7, 8 });
        Assert.True(shape.CheckAvailableDrop());
        free.Remove(6);
        free.Add(9);
        // With 7, 8, 9 free the line would wrap from row 0 into row 1, which is rejected.
        Assert.False(shape.CheckAvailableDrop());
        free.Remove(9);
        Assert.False(shape.CheckAvailableDrop());
    }

    [Fact]
    public void SafeEventDispatcherRunsInRegistrationOrderAndRemovesDuringInvokeAfterIt()
    {
        var dispatcher = new SafeEventDispatcher<int>();
        var calls = new System.Collections.Generic.List<string>();
        SafeEventDispatcher<int>.Action second = value => calls.Add("second " + value);
        dispatcher.RegisterCallback(value =>
        {
            calls.Add("first " + value);
            dispatcher.UnregisterCallback(second);
        });
        dispatcher.RegisterCallback(second);

        // Unregistering the second callback from inside the first still lets it run during this
        // call; only the next Invoke skips it.
        dispatcher.Invoke(1);
        dispatcher.Invoke(2);
        Assert.Equal(new[] { "first 1", "second 1", "first 2" }, calls);
    }
}
