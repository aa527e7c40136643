/*
 * Runs one puzzle level. Each cell is lit or unlit, and pressing a cell flips it and its four
 * orthogonal neighbours. The level is won when every active cell is lit. Awake loads the level
 * prefab, restores saved PlayerData or starts from the level layout, and builds the grid through
 * ResetBoard. A press arrives as Zmienindexi then Zmienindexj, which run Move, Toggle and the win
 * check. Progress is a flat row-major state array plus move lists, serialized back to the level
 * profile on destroy and after each tip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class GameScript : MonoBehaviour
{
    //Sprites for state change
    public Sprite zapalony;
    public Sprite zgaszony;

    //Saved star array
    public GameObject[] stars;

    public GameObject txtMovesNumber;
    public GameObject txtLevelNumber;
    public GameObject txtBestScore;
    public GameObject txtTipCount;
    public GameObject loading;

    public GameObject WinPanel;

    //Buttons array states
    public int[,] czyzapalony;

    //buttons array
    public Button[] listabuttonowfirst;
    /// <summary>
    /// Row-major 2D view of listabuttonowfirst, rebuilt by ResetBoard; cell (m, n) is element
    /// tableSize*m + n of the flat array.
    /// </summary>
    public Button[,] listabuttonow;

    //buttons clicked indexes
    private int i;
    private int j;
    //table size
    private int tableSize;

    /// <summary>
    /// Saved progress for this level; ResetProfile sets it to null so SaveBoardState writes nothing
    /// afterwards.
    /// </summary>
    private PlayerData data;
    //highlighting count - used for checking for victory
    private int highlightedButtons;
    /// <summary>
    /// Count of cells whose state is 0 or 1, set when ResetBoard runs; a win needs
    /// highlightedButtons to reach this number.
    /// </summary>
    private int activeButtons;
    /// <summary>
    /// Cell index of the tip hand, read from the level's "tip" integer before ResetBoard overwrites
    /// that value with -1.
    /// </summary>
    private int handPosition;
    private GameObject hand;
    private string currentLevelName;


    private void Awake()
    {
        currentLevelName = MadLevelManager.MadLevel.currentLevelName;
        hand = GameObject.Find("HandObject");
        // A locked level sends the player back to the menu before any board setup.
        if (MadLevelManager.MadLevelProfile.IsLocked(currentLevelName))
        {
            Debug.Log("Level " + currentLevelName + " is locked.");
            MadLevelManager.MadLevel.LoadLevelByName("MainMenu");
            return;
        }
        // The prefab is instantiated so its LevelConfig Awake runs and sets LevelConfig.config,
        // which the next lines read.
        Object level = Resources.Load("Levels/" + currentLevelName);
        if (level == null)
        {
            Debug.LogError("There is no configuration object for level " + currentLevelName);
            MadLevelManager.MadLevel.LoadLevelByName("MainMenu");
            return;
        }
        Object.Instantiate(level as GameObject);
        LevelConfig config = LevelConfig.config;
        tableSize = config.tableSize;


        // The constructor leaves buttonsClicked unassigned; the branch below fills it when no save
        // exists.
        data = new PlayerData(tableSize);

        string dataStr = MadLevelManager.MadLevelProfile.GetLevelString(currentLevelName, "playerdata");
        // A non-empty saved string takes priority over the level layout, so the board resumes
        // where it was left.
        if (dataStr != string.Empty)
        {
            data = Serializer.DeserializeObject<PlayerData>(dataStr);
        }
        else if (config.configArray != null)
        {
            data.moves = 0;
            data.stateArray = (int[])config.configArray.Clone();
            data.movesHistory = new List<int>();
            data.buttonsClicked = new List<int>();
        }

        WinPanel.SetActive(false);
        foreach (GameObject star in stars)
        {
            star.SetActive(false);
        }

        // The shown number is the level's index in the configuration plus one, so index 0 displays
        // as 1.
        int levelNumber = MadLevelManager.MadLevel.activeConfiguration.FindLevelIndex(MadLevelManager.MadLevel.Type.Level, currentLevelName) + 1;
        txtLevelNumber.GetComponent<Text>().text = levelNumber.ToString();

        // A bestScore of 0 means no finish has been recorded and displays as a dash.
        string score = data.bestScore == 0 ? "-" : data.bestScore.ToString();
        txtBestScore.GetComponent<Text>().text = score;

        txtTipCount.GetComponent<Text>().text = Profile.profile.tipsNumber.ToString();
        
        // Read before ResetBoard clears the stored tip to -1; afterwards only a positive stored
        // index shows the hand again.
        handPosition = MadLevelManager.MadLevelProfile.GetLevelInteger(currentLevelName, "tip");
        ResetBoard();
        if (handPosition > 0)
        {
            // Decodes the flat index: with tableSize 5, index 13 gives row 2, column 3.
            HighlightButton(handPosition / tableSize, handPosition % tableSize);
        }
    }

    void Start()
    {
        var currentGroup = MadLevelManager.MadLevel.activeConfiguration.FindGroupByName(MadLevelManager.MadLevel.currentGroupName);
        int levelIndex = MadLevelManager.MadLevel.activeConfiguration.FindLevelIndex(MadLevelManager.MadLevel.Type.Level, currentGroup.id, currentLevelName);
        // Opening the first level of a group jumps to that group's animation scene unless the
        // previous scene was that animation or the Shop, or both history entries match. The tip
        // index is written back first because ResetBoard in Awake cleared it.
        if (levelIndex == 0
            && Profile.profile.previousLevelName[0] != currentGroup.name + "Animation"
            && Profile.profile.previousLevelName[0] != "Shop"
            && Profile.profile.previousLevelName[0] != Profile.profile.previousLevelName[1])
        {
            MadLevelManager.MadLevelProfile.SetLevelInteger(currentLevelName, "tip", handPosition);
            MadLevelManager.MadLevel.LoadLevelByName(currentGroup.name + "Animation");
        }
    }

    void OnDestroy()
    {
        // Persists progress whenever the scene is torn down.
        SaveBoardState();
    }


    public void ClickSound()
    {
        GetComponent<AudioSource>().Play();
    }


    //funkcja zmieniajaca indeks przyciskow ze skryptu GenerujObiekt (i)
    public void Zmienindexi(int currenti)
    {
        // Only stores the row; the press happens when Zmienindexj supplies the column, so the row
        // must arrive first.
        i = currenti;

    }
    //funkcja zmieniajaca indeks przyciskow ze skryptu GenerujObiekt (j) i wykonujaca ruch
    public void Zmienindexj(int currentj)
    {
        j = currentj;
        Move();

    }
    /// <summary>
    /// Pops the last pressed cell and presses it again with step -1. A second press of the same
    /// cell restores every flipped light and lowers the move count.
    /// </summary>
    public void Undo()
    {
        if (data.movesHistory.Count > 0)
        {
            int lastIndex = data.movesHistory.Count - 1;
            int lastMove = data.movesHistory[lastIndex];
            data.movesHistory.RemoveAt(lastIndex);
            Toggle(lastMove / tableSize, lastMove % tableSize, -1);
        }
    }
    /// <summary>
    /// Does nothing when no move is recorded; otherwise it restores the layout from LevelConfig and
    /// redraws the board.
    /// </summary>
    public void Clear()
    {
        if (data.movesHistory.Count > 0)
        {
            data.moves = 0;
            data.movesHistory.Clear();
            data.buttonsClicked.Clear();
            data.stateArray = (int[])LevelConfig.config.configArray.Clone();
            ResetBoard();
        }
    }
    public void GetTip()
    {
        // With no tips left, the player is sent to the Shop.
        if (Profile.profile.tipsNumber > 0)
        {
            if (LevelConfig.config.shortestPaths.Count > 0)
            {
                var shortestPath = Solver.FindShortestPath(LevelConfig.config.shortestPaths, data.buttonsClicked);
                // When the shortest remaining solution needs more tips than the player owns, a
                // native dialog asks first. YES sets confirmedTips and calls GetTip again;
                // ResetBoard clears the flag.
                if (!data.confirmedTips && shortestPath.Count > Profile.profile.tipsNumber)
                {
                    MobileNativeDialog mnd = new MobileNativeDialog(/*title*/ "Warning", /*message*/ "You have not enough tips to complete the level. Do you still want to use a tip?");
                    mnd.OnComplete += OnDialogClose;
                }
                else
                {
                    // The tip is spent, shown as the hand over the next cell, stored as the
                    // level's "tip" index and saved at once.
                    int nextButton = Solver.FindNextMove(shortestPath);
                    TipsControl.UseTip();
                    txtTipCount.GetComponent<Text>().text = Profile.profile.tipsNumber.ToString();
                    HighlightButton(nextButton / tableSize, nextButton % tableSize);
                    MadLevelManager.MadLevelProfile.SetLevelInteger(currentLevelName, "tip", nextButton);
                    SaveBoardState();
                }
            }
            else
            {
                Debug.LogWarning("No shortest path defined for level: " + currentLevelName);
                // Without stored paths, the layout is copied into a 2D grid and solved, and every
                // solution is stored from shortest to longest; the recursive call then takes the
                // stored-paths branch.
                Solver solver = new Solver();
                var r = new int[tableSize, tableSize];
                for (int m = 0; m < tableSize; m++)
                {
                    for (int n = 0; n < tableSize; n++)
                    {
                        r[m, n] = LevelConfig.config.configArray[tableSize * m + n];
                    }
                }
                var results = solver.Solve(r);
                foreach (var result in results.OrderBy(path => path.Count))
                {
                    LevelConfig.config.shortestPaths.Add(Solver.PathToString(result));
                }
                GetTip();
            }
        }
        else
        {
            MadLevelManager.MadLevel.LoadLevelByName("Shop");
        }
    }
    /// <summary>
    /// A board with zero moves is saved as the untouched layout with empty lists; otherwise the
    /// live grid is flattened row-major into stateArray.
    /// </summary>
    void SaveBoardState()
    {
        if (data != null)
        {
            if (data.moves > 0)
            {
                data.stateArray = new int[tableSize * tableSize];
                for (int m = 0; m < tableSize; m++)
                {
                    for (int n = 0; n < tableSize; n++)
                    {
                        data.stateArray[tableSize * m + n] = czyzapalony[m, n];
                    }
                }
            }
            else
            {
                data.stateArray = (int[])LevelConfig.config.configArray.Clone();
                data.movesHistory = new List<int>();
                data.buttonsClicked = new List<int>();
            }
            MadLevelManager.MadLevelProfile.SetLevelString(currentLevelName, "playerdata", Serializer.SerializeObject(data));
        }
    }
    public void ResetProfile()
    {
        // Clearing data first keeps the OnDestroy save, run when the scene reloads, from writing
        // old progress into the reset profile.
        data = null;
        MadLevelManager.MadLevelProfile.Reset();
        MadLevelManager.MadLevel.ReloadCurrent();
    }
    void OnDialogClose(MNDialogResult result)
    {
        switch (result)
        {
            case MNDialogResult.YES:
                data.confirmedTips = true;
                GetTip();
                break;
            case MNDialogResult.NO:
                break;
        }
    }
    private void Move()
    {
        // Any shown tip is dropped once the player presses a cell.
        hand.SetActive(false);
        MadLevelManager.MadLevelProfile.SetLevelInteger(currentLevelName, "tip", -1);
        // Flat index i*tableSize + j: with tableSize 4, cell (1, 2) is 6.
        int buttonNumber = i * tableSize + j;
        data.movesHistory.Add(buttonNumber);
        //toggle buttons
        Toggle(i, j, 1);
        LevelCompleted();
    }
    private void HighlightButton(int i, int j)
    {
        // The hand takes the button's local x and y but keeps its own z.
        Button highlightedButton = listabuttonow[i, j];
        Vector3 handPos = highlightedButton.transform.localPosition;
        handPos.Set(handPos.x, handPos.y, hand.transform.localPosition.z);
        hand.transform.localPosition = handPos;
        hand.SetActive(true);
    }
    private void ResetBoard()
    {
        // Both grids are rebuilt in row-major order from the flat inspector array and the flat
        // state, and the counters are recounted from zero.
        listabuttonow = new Button[tableSize, tableSize];
        czyzapalony = new int[tableSize, tableSize];
        hand.SetActive(false);
        MadLevelManager.MadLevelProfile.SetLevelInteger(currentLevelName, "tip", -1);
        highlightedButtons = 0;
        activeButtons = 0;
        data.confirmedTips = false;
        for (int m = 0; m < tableSize; m++)
        {
            for (int n = 0; n < tableSize; n++)
            {
                listabuttonow[m, n] = listabuttonowfirst[tableSize * m + n];
                Button currentButton = listabuttonow[m, n];
                if (data.stateArray != null)
                {
                    int boardState = data.stateArray[tableSize * m + n];
                    czyzapalony[m, n] = boardState;
                    switch (boardState)
                    {
                        case 1://highlighted
                            currentButton.image.sprite = zapalony;
                            activeButtons++;
                            highlightedButtons++;
                            break;
                        case 0://not highlighted
                            currentButton.image.sprite = zgaszony;
                            activeButtons++;
                            break;
                        case -1://not active
                            // Inactive cells are disabled and drawn fully transparent; they count
                            // toward neither total.
                            currentButton.enabled = false;
                            currentButton.image.color = new Color(1f, 1f, 1f, 0f);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Without a state array, every cell starts unlit and activeButtons stays 0.
                    czyzapalony[m, n] = 0;
                    currentButton.image.sprite = zgaszony;
                }
            }
        }
        txtMovesNumber.GetComponent<Text>().text = data.moves.ToString();
    }

    //Toggles buttons from selected position
    void Toggle(int i, int j, int step)
    {
        // Neighbours that are off the board or inactive are skipped inside ToggleButton.
        ToggleButton(i, j);
        ToggleButton(i - 1, j);
        ToggleButton(i + 1, j);
        ToggleButton(i, j - 1);
        ToggleButton(i, j + 1);
        int buttonNumber = i * tableSize + j;
        // buttonsClicked holds each cell once or not at all. Two presses of a cell cancel out, so
        // a repeat press removes it. GetTip passes this set to Solver.
        if (data.buttonsClicked.Contains(buttonNumber))
        {
            data.buttonsClicked.Remove(buttonNumber);
        }
        else
        {
            data.buttonsClicked.Add(buttonNumber);
        }
        // step is 1 for a press and -1 for Undo.
        data.moves += step;
        txtMovesNumber.GetComponent<Text>().text = data.moves.ToString();
    }

    private void LevelCompleted()
    {
        Application.targetFrameRate = Profile.defaultFrameRate;//on game board, 30fps is OK but Unity buttons work horrible - there is a huge delay
        // Win when every active cell is lit; Ending runs after 0.2 seconds.
        if (highlightedButtons == activeButtons)//wygrana
        {
            Invoke("Ending", 0.2f);
        }
    }
    IEnumerator StarAnimationDelay(int index, bool startNext)
    {
        // Each call waits 0.2 seconds. Starting from index 1 with startNext true, it then chains
        // index 2, so the stars light one after another.
        yield return new WaitForSeconds(0.2f);
        AnimateStar(index);
        if (startNext)
        {
            StartCoroutine(StarAnimationDelay(2, false));
        }
    }

    public void AnimateStar(int ind)
    {
        Animator anim = stars[ind].GetComponent<Animator>();
        anim.SetBool("Zapal", true);
        anim.Play(0);
    }
    private void Ending()
    {
        int minMovesNum;
        // The minimum is the length of the first stored path, which GetTip stores shortest first.
        // Otherwise it is the shortest freshly solved path.
        if (LevelConfig.config.shortestPaths.Count > 0)
        {
            minMovesNum = LevelConfig.config.shortestPaths[0].Split(';').Length;
        }
        else
        {
            var r = new int[tableSize, tableSize];
            for (int m = 0; m < tableSize * tableSize; m++)
            {
                r[m / tableSize, m % tableSize] = LevelConfig.config.configArray[m];
            }
            minMovesNum = new Solver().Solve(r).Min(path => path.Count);
        }
        //active WinPanel
        WinPanel.SetActive(true);
        //Animations of the panel
        Animator[] anim = WinPanel.GetComponentsInChildren<Animator>();
        foreach (Animator item in anim)
        {
            item.SetBool("Anim", true);
            item.Play(0);
        }

        foreach (GameObject star in stars)
        {
            star.SetActive(true);
        }

        // Within 3x the minimum lights star 0, within 2x adds star 1, and at or under the minimum
        // adds star 2. With a minimum of 4 and 7 moves: 7 <= 12 and 7 <= 8, but 7 > 4, so two
        // stars light.
        if (data.moves <= 3 * minMovesNum)
        {
            AnimateStar(0);
            if (data.moves <= 2 * minMovesNum)
            {
                StartCoroutine(StarAnimationDelay(1, data.moves <= minMovesNum));
            }
        }

        // An interstitial shows when ads are on and either the ad manager is ready and the player
        // took at least 3x the minimum, or adCounter has passed 3. Showing resets the counter;
        // otherwise it grows.
        if (Profile.profile.showAds
            && ((SA_Singleton<UM_AdManager>.instance.IsInited && data.moves >= 3 * minMovesNum)
                || Profile.profile.adCounter > 3))
        {
            Profile.profile.adCounter = 0;
            SA_Singleton<UM_AdManager>.instance.StartInterstitialAd();
        } else
        {
            Profile.profile.adCounter++;
        }
        // The same thresholds are stored as star flags, then the level is marked completed and the
        // next level unlocked.
        MadLevelManager.MadLevelProfile.SetLevelBoolean(currentLevelName, "starbg", true);
        if (data.moves <= 3 * minMovesNum)
        {
            MadLevelManager.MadLevelProfile.SetLevelBoolean(currentLevelName, "star_1", true);
        }
        if (data.moves <= 2 * minMovesNum)
        {
            MadLevelManager.MadLevelProfile.SetLevelBoolean(currentLevelName, "star_2", true);
        }
        if (data.moves <= minMovesNum)
        {
            MadLevelManager.MadLevelProfile.SetLevelBoolean(currentLevelName, "star_3", true);
        }
        MadLevelManager.MadLevelProfile.SetCompleted(currentLevelName, true);
        MadLevelManager.MadLevelProfile.SetLocked(MadLevelManager.MadLevel.GetNextLevelName(MadLevelManager.MadLevel.Type.Level), false);

        // bestScore 0 means unset, so the first finish always sets it.
        if (data.moves < data.bestScore || data.bestScore == 0)
        {
            data.bestScore = data.moves;
        }
        // Moves and lists are reset, so the save on destroy stores the untouched layout along with
        // the new best score.
        data.moves = 0;
        data.movesHistory.Clear();
        data.buttonsClicked.Clear();
    }

    //toggle state of single button
    void ToggleButton(int i, int j)
    {
        // Off-board coordinates and inactive (-1) cells are ignored, so edge and corner presses
        // flip fewer cells.
        if (i < 0 || i >= tableSize || j < 0 || j >= tableSize || czyzapalony[i, j] == -1)
        {
            return;
        }
        //if button was previously on, turn it off and vice versa
        if (czyzapalony[i, j] == 1)
        {
            listabuttonow[i, j].image.sprite = zgaszony;
            czyzapalony[i, j] = 0;
            highlightedButtons--;
        }
        else if (czyzapalony[i, j] == 0)
        {
            listabuttonow[i, j].image.sprite = zapalony;
            czyzapalony[i, j] = 1;
            highlightedButtons++;
        }
    }
}
