/*
 * Tests the static Solver helpers on fixed inputs and Solve on a 3x3 board whose corners are
 * marked -1. Solve reads the board size from LevelConfig.config, so that object must be set up
 * before Solve is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SolverTests
{
    [Fact]
    public void SolveFindsThePressesThatLightABoardWithHiddenCells()
    {
        LevelConfig.config = new GameObject("Config").AddComponent<LevelConfig>();
        LevelConfig.config.tableSize = 3;
        var board = new[,] { { -1, 0, -1 }, { 0, 0, 0 }, { -1, 0, -1 } };

        var paths = new Solver().Solve(board);

        Assert.Contains("4", paths.Select(Solver.PathToString));
        // A solution must never press the hidden cell 0, and Solve must leave the input board
        // unchanged.
        Assert.All(paths, path => Assert.DoesNotContain(0, path));
        Assert.Equal(0, board[1, 1]);
    }

    [Fact]
    public void ShortestPathCountsUserStepsAgainstEachSolution()
    {
        var paths = new List<string> { "1;7;8;14", "2;4;11;13" };

        // With press 4 already made, the second path needs only 2, 11 and 13. The first path would
        // need 1, 7, 8 and 14, plus pressing 4 again.
        Assert.Equal(new[] { 2, 11, 13 }, Solver.FindShortestPath(paths, new List<int> { 4 }));
        // With 1 and 5 pressed, the first path needs 7, 8 and 14, plus 5 again to undo it. That is
        // 4 presses, against 6 for the second path.
        Assert.Equal(new[] { 7, 8, 14, 5 }, Solver.FindShortestPath(paths, new List<int> { 1, 5 }));
        Assert.Empty(Solver.FindShortestPath(new List<string>(), new List<int> { 1 }));
        Assert.Contains(Solver.FindNextMove(paths, new List<int> { 4 }), new[] { 2, 11, 13 });
        // FindNextMove throws ArgumentOutOfRangeException when it is given an empty path.
        Assert.Throws<ArgumentOutOfRangeException>(() => Solver.FindNextMove(new List<int>()));
    }

    [Fact]
    public void PathsTurnIntoStringsAndBack()
    {
        Assert.Equal("0;6;9;15", Solver.PathToString(Solver.ExplodePath("0;6;9;15")));
        // An empty part between two semicolons makes ExplodePath throw FormatException, and
        // PathToString throws on an empty list.
        Assert.Throws<FormatException>(() => Solver.ExplodePath("1;;2"));
        Assert.Throws<ArgumentOutOfRangeException>(() => Solver.PathToString(new List<int>()));
    }
}
