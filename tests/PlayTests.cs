/*
 * Plays levels through console commands and checks the board, move counts, stars, tips, undo and
 * saved progress. Press sends a row and then a column, and a press toggles the cell and its
 * neighbours, as the expected boards show. In these boards '#' is lit, '.' is unlit and '-' is a
 * hidden cell. Levels are opened from a fresh profile, and the later ones must first be unlocked
 * with MadLevelProfile.SetLocked.
 */
using System.IO;
using MadLevelManager;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Each step is either "next", which advances the tutorial, or a "row column" pair. Only the
    /// characters at positions 0 and 2 are read, so the pair "1 3" sends row 1 and column 3, and
    /// indexes must be single digits.
    /// </summary>
    static void Tutorial(params string[] steps)
    {
        foreach (var step in steps)
            if (step == "next")
                Game.Run("TutorialLevelScript NextClick");
            else
                Game.Run("TutorialLevelScript Zmienindexi " + step[0], "TutorialLevelScript Zmienindexj " + step[2]);
    }

    [Fact]
    public void TutorialWalksEveryStageToALitBoardThenOpensTheGroupPicker()
    {
        Game.Start();
        Game.Run("LevelControl StartGame");
        Assert.Equal("TutorialGame", Engine.scene);
        Tutorial("next", "1 1", "next", "3 3", "next", "next", "0 1", "next", "next", "next");
        Assert.Contains("ExplainText: For example, try using 'Tip' button.", Game.Screen());

        // The hand may point at any cell of a remaining solution, so the regex allows several
        // cells.
        Assert.Matches("hand on row (1, column [13]|2, column 0|3, column [23])", Game.Run("TutorialLevelScript Tip"));
        Tutorial("1 3", "2 0", "3 2", "1 1", "3 3");
        Assert.Equal("####/####/####/####", Game.Board());
        Game.Run("TutorialLevelScript NextClick");

        Assert.Equal("LevelGroupPicker", MadLevel.currentLevelName);
        // Once the tutorial is done, StartGame opens the group picker instead of the tutorial
        // again.
        Game.Run("LevelControl Back", "LevelControl StartGame");
        Assert.Equal("LevelGroupPicker", MadLevel.currentLevelName);
    }

    [Fact]
    public void WinningALevelGivesStarsCompletesItAndUnlocksTheNext()
    {
        Game.Start();
        Game.Run("LevelControl LoadLevelByName SandLevel11");
        // Loading the first sand level shows its group animation first, and Back enters the level.
        // BestScore stays "-" until the level has been won.
        Assert.Equal("SandLevelGroupAnimation", MadLevel.currentLevelName);
        string level = Game.Run("LevelControl Back");
        Assert.Contains("Level: 1", level);
        Assert.Contains("BestScore: -", level);

        Game.Press(0, 1);
        // On the blank 4x4 board, pressing (0,1) lights that cell, its row neighbours (0,0) and
        // (0,2), and (1,1) below it.
        Assert.Equal("###./.#../..../....", Game.Board());
        Game.Press(1, 3);
        Game.Press(2, 0);
        string won = Game.Press(3, 2);

        // Winning in 4 presses earns all three stars. It marks the level completed, saves star_3,
        // unlocks the next level and records 4 as the best score.
        Assert.Contains("Moves: 4", won);
        Assert.Contains("WinPanel, stars lit: 3", won);
        Assert.True(MadLevelProfile.IsCompleted("SandLevel11") && MadLevelProfile.GetLevelBoolean("SandLevel11", "star_3"));
        Assert.False(MadLevelProfile.IsLocked("SandLevel12"));
        Assert.Contains("BestScore: 4", Game.Run("LevelControl ReloadLevel"));
    }

    [Fact]
    public void StarsDependOnMovesAgainstTheShortestSolutionAndHiddenCellsStayOut()
    {
        Game.Start();
        MadLevelProfile.SetLocked("SandLevel13", false);
        Game.Run("LevelControl LoadLevelByName SandLevel13");
        Game.Press(1, 0);
        // The corner cells are hidden and stay '-' even when they are next to a pressed cell.
        Assert.Equal("-.-/##./-.-", Game.Board());
        Game.Press(1, 0);
        // The first two presses cancel each other, so the level is won in 3 moves, which earns
        // only one star.
        Assert.Contains("WinPanel, stars lit: 1", Game.Press(1, 1));
        Assert.Equal("-#-/###/-#-", Game.Board());

        Game.Run("LevelControl ReloadLevel");
        foreach (var cell in new[] { 1, 1, 3, 3, 4 })
            Game.Press(cell / 3, cell % 3);
        Assert.Contains("WinPanel, stars lit: 0", Game.Screen());

        Game.Run("LevelControl LoadLevelByName SnowLevel11", "LevelControl Back");
        foreach (var cell in new[] { 0, 0, 2, 2, 0, 2, 4, 6, 8 })
            Game.Press(cell / 3, cell % 3);
        Assert.Contains("WinPanel, stars lit: 2", Game.Screen());

        Game.Open("SandLevel11");
        foreach (var tip in new[] { false, true })
        {
            // Clearing the stored solutions makes the solver produce them again, both on the tip
            // path and on the win path. The same six presses (for example, cell 14 is row 3,
            // column 2) must earn two stars either way.
            LevelConfig.config.shortestPaths.Clear();
            if (tip)
                Game.Run("GameScript GetTip");
            foreach (var cell in new[] { 0, 0, 1, 7, 8, 14 })
                Game.Press(cell / 4, cell % 4);
            Assert.Contains("WinPanel, stars lit: 2", Game.Screen());
            Game.Run("LevelControl ReloadLevel");
        }
    }

    [Fact]
    public void LockedLevelAndLevelWithoutDataGoBackToMainMenu()
    {
        Game.Start();
        Game.Run("LevelControl LoadLevelByName SnowLevel12");
        Assert.Equal("MainMenu", Engine.scene);

        string data = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Levels", "SnowLevel11.json");
        // The level file is moved aside to simulate a level without data, and finally puts it back
        // so later tests can still load the level.
        File.Move(data, data + ".away");
        try
        {
            Assert.Contains("There is no configuration object for level SnowLevel11", Game.Run("LevelControl LoadLevelByName SnowLevel11"));
            Assert.Equal("MainMenu", Engine.scene);
        }
        finally { File.Move(data + ".away", data); }
    }

    [Fact]
    public void UndoTakesBackTheLastPressAndClearRestoresTheStart()
    {
        Game.Start();
        MadLevelProfile.SetLocked("SandLevel12", false);
        Game.Run("LevelControl LoadLevelByName SandLevel12");
        Game.Press(0, 0);
        Game.Press(2, 2);

        Assert.Contains("Moves: 1", Game.Run("GameScript Undo"));
        // Undo removes only the last press and brings the move count back to 1.
        Assert.Equal(".#./#.#/.##", Game.Board());
        Game.Run("GameScript Clear");
        // Clear restores the level's own starting pattern, which is not blank, and resets the
        // moves to 0.
        Assert.Equal("#../..#/.##", Game.Board());
        Assert.Contains("Moves: 0", Game.Screen());
    }

    [Fact]
    public void TipShowsTheNextPressAndSpendsATip()
    {
        Game.Start();
        Game.Open("SnowLevel11");
        Game.Press(0, 0);

        string tip = Game.Run("GameScript GetTip");

        // A tip costs one of the 10 starting tips and points at a cell of a solution that
        // continues from the press already made.
        Assert.Contains("Tips: 9", tip);
        Assert.Matches("hand on row (0, column 2|1, column 1|2, column [02])", tip);
    }

    [Fact]
    public void TooFewTipsAskFirstAndNoTipsOpenTheShop()
    {
        Game.Start();
        Game.Open("SnowLevel11");
        Profile.profile.tipsNumber = 2;

        // With only 2 tips, the game asks first. Answering "no" keeps both tips, and answering
        // "yes" spends one and shows the hand.
        Assert.Contains("Dialog: Warning", Game.Run("GameScript GetTip"));
        Game.Run("dialog no");
        Assert.Equal(2, Profile.profile.tipsNumber);
        Game.Run("GameScript GetTip", "dialog yes");
        Assert.Equal(1, Profile.profile.tipsNumber);
        Assert.NotNull(GameObject.Find("HandObject"));

        // Two more requests with one tip left end in the Shop scene.
        Game.Run("GameScript GetTip", "GameScript GetTip");
        Assert.Equal("Shop", MadLevel.currentLevelName);
    }

    [Fact]
    public void LevelWithoutStoredSolutionGetsTipsFromSolver()
    {
        Game.Start();
        Game.Open("SnowLevel11");
        LevelConfig.config.shortestPaths.Clear();

        Game.Run("GameScript GetTip");

        // With no stored solution, the tip runs the solver, stores its result in shortestPaths,
        // and still spends exactly one tip.
        Assert.Contains("0;2;4;6;8", LevelConfig.config.shortestPaths);
        Assert.NotNull(GameObject.Find("HandObject"));
        Assert.Equal(9, Profile.profile.tipsNumber);
    }

    [Fact]
    public void BoardIsKeptWhenLeavingAndResetProfileClearsProgress()
    {
        Game.Start();
        Game.Open("SandLevel11");
        Game.Press(0, 0);
        Game.Press(3, 3);

        Game.Run("LevelControl Back", "LevelControl LoadLevelByName SandLevel11", "LevelControl Back");
        // Leaving and reloading the level keeps both the pressed board and the undo history.
        Assert.Equal("##../#.../...#/..##", Game.Board());
        Assert.Contains("Moves: 1", Game.Run("GameScript Undo"));

        MadLevelProfile.SetCompleted("SandLevel11", true);
        // ResetProfile blanks the board and clears the level's completed flag.
        Game.Run("GameScript ResetProfile");
        Assert.Equal("..../..../..../....", Game.Board());
        Assert.False(MadLevelProfile.IsCompleted("SandLevel11"));
    }
}
