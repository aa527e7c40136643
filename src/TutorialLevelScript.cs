/*
 * Runs a scripted tutorial on a 4x4 button grid, where a button counts as lit when it shows the
 * butlight sprite. The stage counter drives the script: NextClick and Move act only at certain
 * stages, and SetText moves stage on by one each time it shows a line. Once startgame is set, each
 * press toggles a cell and its neighbours and records it for Undo. It also updates buttonsClicked,
 * which Solver uses for hints, and checks for completion. A grid press arrives as Zmienindexi
 * followed by Zmienindexj, and the second call triggers Move.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MadLevelManager;

public class TutorialLevelScript : MonoBehaviour {
	public static string TutorialLevelName = "SandLevel11";
	public Text explainText;
	public Image dialogbox;
	public Image charimage;
	public Button btnNext;
	public Text txtButtonNext;
	public Button[] buttony;
	public Button[,] buttonyPo;
	public Sprite butdark;
	public Sprite butlight;	
	public GameObject[] shiningbuttons;
	public GameObject hand, handTips, panelRight;
	public Sprite[] character;

	private bool firstTipMove = true;
	private int stage;
	private Animator nextTextAnimator, dialboxanimator, ripananimator;
	private Animator[] shibutanimator;
	private int i, j;
	private bool startgame;
	private List<int> buttonsClicked, movesHistory;
	private int[,] czyzapalony;
	private LevelConfig level;

	void Awake() {
		// If the level prefab is missing, the main menu is loaded and Awake returns early, leaving
		// the grid and lists unset.
		Object tutConfig = Resources.Load("Levels/" + TutorialLevelName);
		if(tutConfig == null) {
			Debug.LogError("There is no configuration object for level " + TutorialLevelName);
			MadLevelManager.MadLevel.LoadLevelByName("MainMenu");
			return;
		} else {
			Instantiate(tutConfig as GameObject);
		}
		// Read after the prefab is instantiated, since tableSize and shortestPaths come from this
		// config.
		level = LevelConfig.config;
		buttonyPo = new Button[level.tableSize,level.tableSize];
		buttonsClicked = new List<int>();
		movesHistory = new List<int>();
		shibutanimator = new Animator[shiningbuttons.Length];
		// The grid mapping is fixed at 4x4 and row-major, so buttony needs at least 16 entries,
		// e.g. buttony[6] becomes row 1, column 2.
		for(int i = 0; i<4; i++) {
			for(int j = 0; j<4; j++) {
				buttonyPo[i,j] = buttony[4*i+j];
			}
		}
		for(int i = 0; i < shiningbuttons.Length; i++)
			shibutanimator[i] = shiningbuttons[i].GetComponent<Animator>();
		dialboxanimator = dialogbox.GetComponent<Animator>();
		ripananimator = panelRight.GetComponent<Animator>();
		nextTextAnimator = btnNext.GetComponentInChildren<Animator>();
		stage = 0;
	}

	public void Zmienindexi(int currenti) {
		i = currenti;
	}

	public void Zmienindexj(int currentj) {
		j = currentj;
		Move();
	}

	/// <summary>
	/// The first tip hides the tip pointer and calls SetText, moving stage from 10 to 11 so
	/// NextClick starts checking for completion. Later tips only move the hand.
	/// </summary>
	public void Tip() {
		if(firstTipMove) {
			handTips.SetActive(false);			
			firstTipMove = false;
			// The suggested flat index is split back into row and column, e.g. 6 on a 4-wide grid
			// gives (1, 2).
			int next = Solver.FindNextMove(level.shortestPaths, buttonsClicked);
			HandMove(next / level.tableSize,next % level.tableSize);
			charimage.sprite = character[3];
			SetText("Nice! Now try to complete the level!");
			txtButtonNext.text = "Continue";
		} else {
			int next = Solver.FindNextMove(level.shortestPaths, buttonsClicked);
			HandMove(next / level.tableSize,next % level.tableSize);
		}
	}

	/// <summary>
	/// Resets the sprites and both lists but not stage.
	/// </summary>
	public void Clear() {
		foreach(Button button in buttonyPo) {
			button.image.sprite = butdark;
		}
		buttonsClicked = new List<int>();
		movesHistory = new List<int>();
	}

	/// <summary>
	/// Returns false at the first dark button. When every button is lit, it disables all grid
	/// buttons and shows the closing line, and that SetText call also advances stage.
	/// </summary>
	private bool IsCompleted() {
		foreach (Button button in buttonyPo) {
			if(button.image.sprite == butdark) 
				return false;
		}
		foreach (GameObject p in GameObject.FindGameObjectsWithTag("Button"))
			p.GetComponent<Button>().enabled = false;
		nextTextAnimator.SetBool("StopAnimating",false);
		charimage.sprite = character[0];
		handTips.SetActive(false);
		txtButtonNext.text = "Continue";
		SetText("That's it, good job! :)");
		return true;
	}

	/// <summary>
	/// Toggling the last cell again cancels it, and Toggle also removes the cell from
	/// buttonsClicked so hints stay correct.
	/// </summary>
	public void Undo() {
		if(movesHistory.Count > 0) {
			int n = movesHistory.Count-1;
			int p = movesHistory[n];
			movesHistory.RemoveAt(n);
			i = p / level.tableSize;
			j = p % level.tableSize;
			Toggle(i,j);
		}
	}

	/// <summary>
	/// In scripted stages only the cell the hand points at is accepted. It lights just that cell
	/// (with (1,1) at stage 6), and the following NextClick flips the remaining neighbours to
	/// finish the cross.
	/// </summary>
	public void Move() {
		if(!startgame) {
			if(stage==0) {

			} else if(stage==1) {
				if(i==1 && j ==1) {
					nextTextAnimator.SetBool("StopAnimating",false);
					shiningbuttons[0].SetActive(true);
					shiningbuttons[1].SetActive(true);
					shiningbuttons[2].SetActive(true);
					shiningbuttons[3].SetActive(true);
					shibutanimator[0].Play(0);
					shibutanimator[1].Play(0);
					shibutanimator[2].Play(0);
					shibutanimator[3].Play(0);
					ToggleButton(i,j);
					dialboxanimator.Play(0);
					explainText.text = "The element turned blue. As you can see, every block that was near it has also changed.";
					hand.SetActive(false);
					stage++;
					// 5 is the flat index of (1,1); recording it lets hints account for the
					// scripted press.
					buttonsClicked.Add(5);
					movesHistory.Add(5);
				}
			} else if(stage==3) {
				if(i==3 && j==3) {
					nextTextAnimator.SetBool("StopAnimating",false);
					charimage.sprite = character[3];
					shiningbuttons[4].SetActive(true);
					shiningbuttons[5].SetActive(true);
					shibutanimator[4].Play(0);
					shibutanimator[5].Play(0);
					ToggleButton(i,j);
					hand.SetActive(false);
					SetText("Simple, right?");
					// 15 is the flat index of (3,3).
					buttonsClicked.Add(15);
					movesHistory.Add(15);
				}
			} else if(stage==6) {
				if(i==0 && j==1) {
					nextTextAnimator.SetBool("StopAnimating",false);
					charimage.sprite = character[1];
					ToggleButton(i,j);
					// Pressing (0,1) affects (1,1) too, so it is flipped here; (0,0) and (0,2) are
					// flipped at stage 7.
					ToggleButton(1,1);
					shiningbuttons[0].SetActive(true);
					shiningbuttons[6].SetActive(true);
					shiningbuttons[7].SetActive(true);
					shiningbuttons[8].SetActive(true);
					shibutanimator[0].Play("ButdarkAnim");
					shibutanimator[6].Play(0);
					shibutanimator[7].Play(0);
					shibutanimator[8].Play("ButdarkAnim");
					hand.SetActive(false);
					SetText("Blue elements changed back to black!");
					buttonsClicked.Add(1);
					movesHistory.Add(1);
				}
			}
		} else {
			// Stage is not checked in free play; every press toggles and is logged for Undo.
			Toggle(i,j);
			movesHistory.Add(i * level.tableSize + j);
		}
	}

	private void Toggle(int i, int j) {
		ToggleButton(i, j);
		ToggleButton(i - 1, j);
		ToggleButton(i + 1, j);
		ToggleButton(i, j - 1);
		ToggleButton(i, j + 1);
		hand.SetActive(false);
		// buttonsClicked keeps only cells pressed an odd number of times, matching the parity that
		// Solver.FindShortestPath expects.
		int x = i * level.tableSize + j;
		if(buttonsClicked.Contains(x))
			buttonsClicked.Remove(x);
		else
			buttonsClicked.Add(x);
		IsCompleted();
	}

	/// <summary>
	/// Every call advances stage, so each stage check depends on how many lines have been shown.
	/// </summary>
	public void SetText(string txt) {
		stage++;
		dialboxanimator.Play(0);
		explainText.text = txt;
	}

	public void ToggleButton(int i, int j) {
		// Bounds are fixed at 4 to match the grid built in Awake.
		if (i < 0 || i >= 4 || j < 0 || j >= 4)
			return;
		if(buttonyPo[i,j].image.sprite == butlight)
			buttonyPo[i,j].image.sprite = butdark;
		else
			buttonyPo[i,j].image.sprite = butlight;
	}

	/// <summary>
	/// The hand moves to the button's x and y but keeps its own z.
	/// </summary>
	public void HandMove(int x, int y) {
		Button b = buttonyPo[x,y];
		Vector3 handPos = b.transform.localPosition;
		handPos.Set(handPos.x, handPos.y, hand.transform.localPosition.z);
		hand.transform.localPosition = handPos;
		hand.SetActive(true);
	}

	/// <summary>
	/// Stages 0 to 9 play the script. Stage 10 does nothing until a tip or completion moves it on,
	/// and beyond that each press either leaves the level or asks the player to finish it.
	/// </summary>
	public void NextClick() {
		if(stage==0) {
			nextTextAnimator.SetBool("StopAnimating",true);
			charimage.sprite = character[1];
			SetText("Click on the element.");
			HandMove(1,1);
		} else if(stage==2) {
			nextTextAnimator.SetBool("StopAnimating",true);
			shiningbuttons[0].SetActive(false);
			shiningbuttons[1].SetActive(false);
			shiningbuttons[2].SetActive(false);
			shiningbuttons[3].SetActive(false);
			i=1;
			j=1;
			ToggleButton(i-1,j);
			ToggleButton(i+1,j);
			ToggleButton(i,j-1);
			ToggleButton(i,j+1);
			SetText("Click again on another element.");
			HandMove(3,3);
		} else if(stage==4) {
			charimage.sprite = character[2];
			i=3;
			j=3;
			shiningbuttons[4].SetActive(false);
			shiningbuttons[5].SetActive(false);
			ToggleButton(i-1,j);
			ToggleButton(i+1,j);
			ToggleButton(i,j-1);
			ToggleButton(i,j+1);
			SetText("So, what will happen if you click near a blue element?");
		} else if(stage==5) {
			nextTextAnimator.SetBool("StopAnimating",true);
			SetText("Let's try it out!");
			HandMove(0,1);
		} else if(stage==7) {
			i=0;
			j=1;
			charimage.sprite = character[3];
			shiningbuttons[0].SetActive(false);
			shiningbuttons[6].SetActive(false);
			shiningbuttons[7].SetActive(false);
			shiningbuttons[8].SetActive(false);
			ToggleButton(i,j-1);
			ToggleButton(i,j+1);
			SetText("Your main goal is to make every visible block blue.");
		} else if(stage==8) {
			// Grid buttons are disabled while the right panel appears, then enabled again at stage
			// 9, when free play begins.
			panelRight.SetActive(true);
			foreach (GameObject p in GameObject.FindGameObjectsWithTag("Button"))
				p.GetComponent<Button>().enabled = false;
			ripananimator.Play(0);
			SetText("You can use buttons on the right to make game easier.");
		} else if(stage==9) {
			nextTextAnimator.SetBool("StopAnimating",true);
			charimage.sprite = character[1];
			foreach (GameObject p in GameObject.FindGameObjectsWithTag("Button"))
				p.GetComponent<Button>().enabled = true;
			startgame = true;
			SetText("For example, try using 'Tip' button.");
			handTips.SetActive(true);
		} else if(stage>10) {
			// A completed grid leaves through LevelControl.BackButton; otherwise the reminder's
			// SetText moves stage on again.
			if(IsCompleted()) {
				LevelControl.BackButton();
			} else {
				SetText("Please, try to complete the level. Remember, you can always use tips.");
			}
		}
	}
}
