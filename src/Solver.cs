/*
 * Solves a lights-out style grid by exhaustive search, where pressing a cell flips it and its four
 * orthogonal neighbours. Solve copies the board and counts active cells (value above -1) and lit
 * cells (value 1). FindPaths then tries each active cell both pressed and unpressed, in row-major
 * index order, and records the pressed set whenever every active cell is lit. The static helpers
 * read paths stored as semicolon-separated index strings and combine them with the player's
 * presses to choose a hint.
 */
using System;
using System.Collections.Generic;

public class Solver {
	private int tableSize;
	private int[,] board;
	private List<List<int>> listOfPaths;
	private int shortestcount = Int32.MaxValue;
	private int highlightedButtons, activeButtons;

	public Solver() { }

	public List<List<int>> Solve(int[,] boardState) {
		listOfPaths = new List<List<int>>();
		tableSize = LevelConfig.config.tableSize;
		// Cloning keeps the search's toggles off the caller's array.
		board = (int[,])boardState.Clone();
		highlightedButtons = 0;
		activeButtons = 0;
		for(int i = 0; i < tableSize; i++)
			for(int j = 0; j < tableSize; j++) {
				if(board[i,j] > -1) activeButtons++;
				if(board[i,j] == 1) highlightedButtons++;
			}

		FindPaths(0, new List<int>());
		return listOfPaths;
	}

	/// <summary>
	/// Cell index is row*tableSize+col, e.g. on a 4-wide grid index 6 is row 1, column 2. Each
	/// active cell doubles the branches, so n active cells give up to 2^n leaves.
	/// </summary>
	private void FindPaths(int index, List<int> path) {
		// Completion is tested before the bounds check, so a path is recorded as soon as the board
		// is lit and no later cells are added to it.
		if(LevelCompleted()) {
			shortestcount = path.Count;
			listOfPaths.Add(new List<int>(path));
			return;
		} else if(index >= tableSize * tableSize)
				return;
		if(board[index/tableSize,index%tableSize] < 0) {
				FindPaths(index+1, path);
				return;
		}
		Toggle(index/tableSize, index%tableSize);
		path.Add(index);
		FindPaths(index + 1, path);
		// The second Toggle undoes the first, since a press applied twice restores every cell, so
		// the unpressed branch sees the original board.
		Toggle(index/tableSize, index%tableSize);
		path.Remove(index);
		FindPaths(index + 1, path);
	}

	private void Toggle(int i, int j) {
		ToggleButton(i, j);
		ToggleButton(i - 1, j);
		ToggleButton(i + 1, j);
		ToggleButton(i, j - 1);
		ToggleButton(i, j + 1);
	}

	private bool LevelCompleted() {
		if (highlightedButtons == activeButtons)
			return true;
		else
			return false;
	}

	private void ToggleButton(int i, int j) {
		if (i < 0 || i >= tableSize || j < 0 || j >= tableSize)
			return;
		// Inactive cells (-1) are never flipped, which keeps highlightedButtons in step with the
		// board.
		if (this.board[i, j] == -1)
			return;
		else if (this.board[i, j] == 1) {
			this.board[i, j] = 0;
			highlightedButtons--;
		} else if (this.board[i, j] == 0) {
			this.board[i, j] = 1;
			highlightedButtons++;
		}
	}

	// static methods
	public static int FindNextMove(List<string> mainPaths, List<int> userSteps) {
		return FindNextMove(FindShortestPath(mainPaths, userSteps));
	}

	/// <summary>
	/// Picks a random cell of the path; an empty list makes the indexer throw, because Next(0, 0)
	/// returns 0.
	/// </summary>
	public static int FindNextMove(List<int> chosenPath) {
		System.Random rand = new System.Random();
		return chosenPath[rand.Next(0, chosenPath.Count)];
	}

	/// <summary>
	/// Presses cancel in pairs, so toggling each player step in or out of a stored solution leaves
	/// the cells still needed. Example: stored "1;5;6" and steps {5, 9} give {1, 6, 9}. The
	/// smallest result wins, and ties keep the earlier path.
	/// </summary>
	public static List<int> FindShortestPath(List<string> mainPaths, List<int> userSteps) {
		List<int> chosen = null;
		foreach(string path in mainPaths) {
			List<int> tmp = ExplodePath(path);
			foreach(int p in userSteps) {
				if(!tmp.Contains(p))
					tmp.Add(p);
				else
					tmp.Remove(p);
			}
			if(chosen == null || tmp.Count < chosen.Count)
				chosen = tmp;
		}
		return chosen ?? new List<int>();
	}

	/// <summary>
	/// Each part must parse as an integer, or Convert.ToInt32 throws.
	/// </summary>
	public static List<int> ExplodePath(string path) {
		string[] parts = path.Split(';');
		List<int> ret = new List<int>();
		foreach(string part in parts)
			ret.Add(Convert.ToInt32(part));
		return ret;
	}

	public static string PathToString(List<int> path) {
		string str = String.Empty;
		foreach(int x in path)
			str += x.ToString() + ";";
		// Drops the trailing separator, e.g. [1, 5] becomes "1;5"; an empty list makes Substring
		// throw.
		str = str.Substring(0, str.Length-1);
		return str;
	}
}
