/*
 * Per-level save record serialized into the level profile. The constructor sizes stateArray to
 * size² cells but leaves buttonsClicked unassigned.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class PlayerData
{
    public int moves;
    public int bestScore;
    public List<int> movesHistory;
    public List<int> buttonsClicked;
    public int[] stateArray;
    public bool confirmedTips;

    public PlayerData(int size)
    {
        moves = 0;
        bestScore = 0;
        movesHistory = new List<int>();
        stateArray = new int[size * size];
        confirmedTips = false;
    }
}
