/*
 * Runs a sliding-tile merge game on a square grid, in an endless mode when the selected level is 0
 * or below and a step-limited level mode otherwise. Keyboard or swipe input in Update slides and
 * merges tiles in squareArray and records each change in a per-turn action stack. When every
 * animated square reports back through OnSquareMovingFinished, the turn is closed: targets and
 * steps are checked, a live bomb ticks or explodes, and a new tile spawns. Reverse replays a
 * stored stack backwards to undo a turn. The bomb and plus tools push their own single-turn
 * stacks. Win, lose and save logic writes progress into the shared Global settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class GameController : MonoBehaviour {
	public static GameController current;
	/// <summary>
	/// Grid side length; the board holds containerSize * containerSize cells, and MoveBomb,
	/// MovePlus and PositionToIndex assume the board is centred on the container's local origin.
	/// </summary>
	public int containerSize = 4;
	public GameObject container;
	public GameObject square;
	public UILabel scoreLabel;
	public GameObject warning;
	public UILabel warningLabel;
	public GameObject bombPrefab;
	public float squareSize = 1f;
	/// <summary>
	/// Chance that a spawned tile gets value 1 instead of 0; with 0.15, about 15 of every 100
	/// spawns.
	/// </summary>
	public float rateOf4 = 0.15f;
	public int bombDefaultCount = 3;
	/// <summary>
	/// Number of spawns between bombs in endless mode; RandomCreate counts bombCount down from this
	/// value.
	/// </summary>
	public int bombRate = 20;
	public UILabel highScoreLabel;
	public GameObject bombCursor;
	public UILabel bombLabel;
	/// <summary>
	/// Total bombs the player can use: stored bombs from Global plus this round's free ones, as set
	/// in Start and UpdateBomb.
	/// </summary>
	public int numOfBomb = 1;
	/// <summary>
	/// Free bombs for this round, spent before stored ones in UseBomb and excluded when
	/// SaveSettings writes the stored count back.
	/// </summary>
	private int numOfFreeBomb = 1;
	public int numOfBombLevels;
	public int numOfPlus = 1;
	public GameObject plusCursor;
	public UILabel plusLabel;
	public UILabel plusValueLabel;
	public int valueOfPlus = 7;
	public GameObject levelSettingsContainer;
	public GameObject winLabel;
	public GameObject nextLevelButton;
	public AudioSource audioMove;
	public AudioSource audioMerge;
	public AudioSource audioBomb;
	public AudioSource audioUndo;
	public AudioSource audioTarget;
	public AudioSource[] audioMergeArray;
	public GameObject bombButton;
	public GameObject BombLineX;
	public GameObject BombLineY;
	public GameObject PlusLineX;
	public GameObject PlusLineY;
	private bool isWin;
	private bool isLose;
	private bool isEnd;
	public SpriteDefine spriteDefine;
	public PanelWin panelWin;
	public UITable plusTable;
	public GameObject plusButton;
	public GameObject faceSprite;
	public GameObject taskDesc;
	public PanelWin panelEnd;
	public LoseCount loseCount;
	public float defaultLoseCount = 2f;
	public bool isLosing;
	public string menuScene = "menu";


	public int maxReverseSteps = 3;
	public int usedReverseSteps = 0;
	public GameObject reverseButton;
	public UILabel reverseStepLabel;
	public int leftReverseSteps = 3;

	public Camera nguiCamera;
	public UIRoot uiRoot;
	public UILabel redBombLabel;
	public TutorialManager tutorialManager;

	/// <summary>
	/// Shows which tool, if any, is being dragged; swipes are read only while this is Idle.
	/// </summary>
	private CursorStatus cursorStatus;
	/// <summary>
	/// Becomes Moving while tiles animate or an undo plays, which blocks new moves and new undos
	/// until OnSquareMovingFinished sets it back to Idle.
	/// </summary>
	private Status status;

	/// <summary>
	/// Spawns left before the next endless-mode bomb.
	/// </summary>
	private int bombCount;
	private int bombX;
	private int bombY;
	private GameObject bomb;
	private bool isBombExisted = false;
	/// <summary>
	/// Board cells indexed [x,y]; a null entry is an empty cell, and a merge target keeps its entry
	/// while the tile that slid into it leaves its old cell.
	/// </summary>
	private GameObject[,] squareArray;

	/// <summary>
	/// numOfNull counts empty cells and numOfSquare counts filled ones; CreateSquare, merges,
	/// explosions, tool use and undo adjust both, and spawning and CheckLose rely on numOfNull
	/// matching the nulls in squareArray.
	/// </summary>
	private int numOfNull;
	private int numOfSquare;
	private int numOfMovingSquare;
	private int score;
	private int highScore;
	private int level;
	private bool hasPlus = false;

	private Vector2 deltaPosition = Vector2.zero;
	private bool newTouch = true;

	private bool haveSaved = false;
	private System.DateTime timeNow;

	void Awake(){
		// In endless mode the small ad flag is set, and in level mode it is cleared.
		if (Global.SharedGlobal.gotoLevel <= 0) {
			Global.SharedGlobal.toShowSmallAd = true;
		} else {
			Global.SharedGlobal.toShowSmallAd = false;
		}
	}
	// Use this for initialization
	void Start () {
		// The time read here is what CheckDailyGift compares against when the scene is destroyed.
		timeNow = UnbiasedTime.Instance.Now();

		current = this;
		level = Global.SharedGlobal.gotoLevel;
		// Endless mode shows the global best score and level mode shows that level's stored best.
		highScore = level <= 0 ? Global.SharedGlobal.highScore : Global.SharedGlobal.levelHighScoreArray[level];
		highScoreLabel.text = highScore.ToString();
		squareArray = new GameObject[containerSize,containerSize];
		Random.seed = (int)System.DateTime.Now.Ticks;
		numOfNull = containerSize * containerSize;
		// Start's two initial spawns count down too, so with bombRate 20 the first bomb comes on
		// the 18th spawn after them.
		bombCount = bombRate;
		for (int i = 0; i < 2; i++) {
			RandomCreate();
		}
		// Undos for this round are capped both by maxReverseSteps and by the undos the player
		// owns.
		leftReverseSteps = Mathf.Min(maxReverseSteps,Global.SharedGlobal.undos);

		if (level > 0) {
			numOfFreeBomb = numOfBombLevels;
		} else {
			numOfFreeBomb = numOfBomb;
		}
		numOfBomb = Global.SharedGlobal.bombs + numOfFreeBomb;
		bombLabel.text = numOfBomb.ToString();
		plusLabel.text = numOfPlus.ToString();
		// The plus tool value is shown as a tile number: 2^(valueOfPlus+1), so the default 7 shows
		// 256.
		plusValueLabel.text = ((int)(Mathf.Pow(2f,(valueOfPlus+1)))).ToString();
		actionLinkedList = new LinkedList<Stack<ActionDescription>>();
		if (level > 0) {
			int k = 0;
			int maxPlusValue = 0;
			// Each level plus entry with a positive value and count gets a tool button; a value of
			// 64 gives log2 6 and SetValue(5), the index whose tile number is 2^(5+1) = 64.
			foreach (Global.LevelPlusClass plus in Global.SharedGlobal.levelSettingsArray[level].levelPlusesList) {
				if ((plus.value > 0) && (plus.num > 0)) {
					hasPlus = true;
					int plusValue = Mathf.RoundToInt(Mathf.Log(plus.value,2));
					GameObject plusTool = NGUITools.AddChild(plusTable.gameObject,plusButton);
					plusTool.name = plusTool.name+k;
					plusTool.GetComponent<PlusDrag>().gameController = this;
					plusTool.GetComponent<PlusDrag>().SetValue(plusValue-1);
					// The face sprite uses the index three above the largest tool's index, so a 64
					// tool (index 5) selects sprite entry 8.
					if ((plusValue - 1 + 3) > maxPlusValue){
						maxPlusValue = plusValue - 1 + 3;
					}
					k++;
				}
			}
			plusTable.Reposition();
			faceSprite.GetComponent<UI2DSprite>().sprite2D = spriteDefine.spriteInfoArray[maxPlusValue].toolSprite;
			UpdateReverseLabel();
		} else {
			// Endless mode offers up to three tools, walking down from the player's level value
			// and skipping indices that have no tool sprite.
			int maxPlusValue = Global.SharedGlobal.playerLevelValue[Global.SharedGlobal.playerLevel];
			int k = 0;
			for ( int i = (maxPlusValue-1); i >= 0; i-- ){
				if ( spriteDefine.spriteInfoArray[i].toolSprite != null ){
				hasPlus = true;
				GameObject plusTool = NGUITools.AddChild(plusTable.gameObject,plusButton);
				plusTool.name = plusTool.name+k;
				plusTool.GetComponent<PlusDrag>().gameController = this;
				plusTool.GetComponent<PlusDrag>().SetValue(i);
				k++;
					if (k >= 3){
						break;
					}
				}
			}
			plusTable.Reposition();
			faceSprite.GetComponent<UI2DSprite>().sprite2D = spriteDefine.spriteInfoArray[maxPlusValue].toolSprite;
			UpdateReverseLabel();
		}


		redBombLabel.gameObject.SetActive(false);

		DisplayAllTutorial(false);
	}

	public void DisplayAllTutorialForce(){
		DisplayAllTutorial(true);
	}

	public void DisplayAllTutorial(bool force){
		tutorialManager.Display("undo",force);
		tutorialManager.Display("bomb",force);
		if (hasPlus) {
			tutorialManager.Display("plus",force);
		}
	}

	/// <summary>
	/// Starts the warning counter at count, or at bombDefaultCount when none is given;
	/// CountDownWarning ticks it down and hides the warning when it reaches 0.
	/// </summary>
	private void ShowWarning(){
		ShowWarning(bombDefaultCount);
	}

	private void ShowWarning(int count){
		warningCount = count;
		warning.SetActive(true);
		warningLabel.text = warningCount.ToString();
	}

	private void HideWarning(){
		warning.SetActive(false);
	}

	private bool CountDownWarning(){
		warningCount--;
		warningLabel.text = warningCount.ToString();
		if (warningCount <= 0){
			HideWarning();
			return true;
		}
		return false;
	}

	// Update is called once per frame
	void Update () {
		// Once the game is won or lost, the board takes no more input and the bomb label stops
		// updating.
		if (isLose || isWin) {
			return;
		}
		// Keeps the bomb's countdown label over the bomb each frame by mapping its world position
		// into UI coordinates.
		if (isBombExisted && (bomb != null)) {
			redBombLabel.text = bomb.GetComponent<Square>().countDownBomb.ToString();
			redBombLabel.gameObject.SetActive(true);
			redBombLabel.transform.localPosition = unityToUIPosition(bomb.transform.position);
		} else {
			redBombLabel.gameObject.SetActive(false);
		}
		int dx = 0;
		int dy = 0;
		if (Input.GetKeyDown("up")) {
			dy = 1;
		} else if (Input.GetKeyDown("down")) {
			dy = -1;
		} else if (Input.GetKeyDown("left")) {
			dx = -1;
		} else if (Input.GetKeyDown("right")) {
			dx = 1;
		}

		// A swipe adds up finger movement until one axis passes 50 pixels; the larger axis and its
		// sign pick the direction, and newTouch blocks further moves until the finger lifts. For
		// example, deltas summing to (-62, 20) give dx = -1.
		if ( (Input.touchCount > 0) ){
			if ( Input.GetTouch(0).phase == TouchPhase.Ended ){
				deltaPosition = Vector2.zero;
				newTouch = true;
			}
			if ( (Input.GetTouch(0).phase == TouchPhase.Moved) 
				&& newTouch
				&& (cursorStatus == CursorStatus.Idle)){
				deltaPosition += Input.GetTouch(0).deltaPosition;
				Debug.Log("deltaPosition"+deltaPosition);
				if ( Mathf.Max(Mathf.Abs(deltaPosition.x),Mathf.Abs(deltaPosition.y)) > 50 ){
					if ( Mathf.Abs(deltaPosition.x) > Mathf.Abs(deltaPosition.y) ){
						dx = (int)(Mathf.Sign(deltaPosition.x));
					} else {
						dy = (int)(Mathf.Sign(deltaPosition.y));
					}
					newTouch = false;
				}
			}
		}
		if ((dx!=0)||(dy!=0)) {
			if (status == Status.Idle) {
				// Cells are visited starting from the edge the tiles move toward, so a tile nearer
				// that edge has already settled before the ones behind it slide up to it. Moving
				// right, x runs from containerSize-1 down to 0 with xi = -1.
				int xMin = 0;
				int xMax = containerSize-1;
				int yMin = 0;
				int yMax = containerSize-1;
				int xi = 1;
				int yi = 1;
				if (dx > 0) {
					xMin = containerSize-1;
					xMax = 0;
					xi = -1;
				}
				if (dy > 0) {
					yMin = containerSize-1;
					yMax = 0;
					yi = -1;
				}
				numOfMovingSquare = 0;
				Stack<ActionDescription> actionDescriptionStack = new Stack<ActionDescription>();
				isBombInStack = false;
				for (int x=xMin; x!=(xMax+xi); x+=xi) {
					for (int y=yMin; y!=(yMax+yi); y+=yi) {
						if (squareArray[x,y] == null) {
							continue;
						}
						int newX = x;
						int newY = y;
						if ((dx!=0) && (x!=xMin)) {
							// Scans from the neighbouring cell toward the moving edge: empty cells
							// extend the slide, an equal tile not yet merged this turn becomes the
							// target, a bomb at countdown 1 or less may land on any tile, and
							// anything else stops the scan.
							for (int tryX = x-xi; tryX != (xMin - xi); tryX -= xi) {
								if (squareArray[tryX,y] == null) {
									newX = tryX;
								} else {
									if ((squareArray[tryX,y].GetComponent<Square>().value == squareArray[x,y].GetComponent<Square>().value) 
										&& (squareArray[tryX,y].GetComponent<Square>().toBeMerged==false)) {
										newX = tryX;
									} else if ((squareArray[x,y].GetComponent<Square>().value<0) 
										&& (squareArray[x,y].GetComponent<Square>().countDownBomb<=1)) {
										newX = tryX;
									}
									break;
								}
							}
						}
						if ((dy!=0) && (y!=yMin)) {
							for (int tryY = y-yi; tryY != (yMin - yi); tryY -= yi) {
								if (squareArray[x,tryY] == null) {
									newY = tryY;
								} else {
									if ((squareArray[x,tryY].GetComponent<Square>().value == squareArray[x,y].GetComponent<Square>().value)
										&& (squareArray[x,tryY].GetComponent<Square>().toBeMerged==false)) {
										newY = tryY;
									} else 
										if ((squareArray[x,y].GetComponent<Square>().value<0) 
											&& (squareArray[x,y].GetComponent<Square>().countDownBomb<=1)) {
											newY = tryY;
										}
									break;
								}
							}
						}
						// Each tile that changes cell is recorded with its start, end and value so
						// Reverse can put it back.
						if ((newX!=x)||(newY!=y)) {
							ActionDescription action = new ActionDescription();
							action.value = squareArray[x,y].GetComponent<Square>().value;
							action.x0 = x;
							action.y0 = y;
							action.x1 = newX;
							action.y1 = newY;
							if (squareArray[newX,newY] == null) {
								squareArray[newX,newY] = squareArray[x,y];
								squareArray[newX,newY].GetComponent<Square>().MoveTo(newX,newY);
								action.actionType = ActionType.Move;
							} else {
								// A bomb that lands on a tile is recorded as Destroy together with
								// the tile's value, and isBombInStack stops the explosion step
								// from recording it a second time.
								if (squareArray[x,y].GetComponent<Square>().value<0) {
									action.actionType = ActionType.Destroy;
									isBombInStack = true;
								} else {
									action.actionType = ActionType.Merge;
								}
								action.destroyValue = squareArray[newX,newY].GetComponent<Square>().value;
								squareArray[x,y].GetComponent<Square>().MoveTo(newX,newY,squareArray[newX,newY].GetComponent<Square>());
								squareArray[newX,newY].GetComponent<Square>().toBeMerged = true;
								// A merge into value v scores 2^(v+2), which is the new tile's
								// number: two 2s (value 0) score 4.
								score += (int)(Mathf.Pow(2,(squareArray[newX,newY].GetComponent<Square>().value+2)));
								numOfNull ++;
								numOfSquare --;
							}

							squareArray[x,y] = null;
							numOfMovingSquare ++;
							actionDescriptionStack.Push(action);
						}
					}
				}
				// A turn is stored and animated only when at least one tile moved; a blocked swipe
				// spawns nothing and uses no step.
				if ( numOfMovingSquare > 0) {
                    status = Status.Moving;
					audioMove.Play();
					lastActionStack = actionDescriptionStack;
					AddToActionList(actionDescriptionStack);
				}
			}
		}
		scoreLabel.text = score.ToString();
	}

	/// <summary>
	/// One undoable change. x0,y0 is where the change started and x1,y1 where it ended, value is
	/// the acting tile's value, destroyValue is the value of the tile it removed, and bombCount is
	/// a removed bomb's countdown.
	/// </summary>
	private class ActionDescription{
		public int value;
		public int destroyValue;
		public int bombCount;
		public int x0;
		public int y0;
		public int x1;
		public int y1;
		public ActionType actionType;
	};
	enum ActionType {Stay, Move, Merge, BeMerged, Destroy, ToolDestroy, Generate, Step, AddTarget};
	enum CursorStatus {Idle, PickingBomb, PickingPlus};
	enum Status {Idle, Moving};

	/// <summary>
	/// Holds the stored turns, each a stack of actions that Reverse pops from latest to earliest;
	/// AddToActionList keeps only the newest maxReverseSteps turns.
	/// </summary>
	LinkedList<Stack<ActionDescription>> actionLinkedList;
	
	private int warningCount;
	/// <summary>
	/// The current turn's stack; CheckTarget, OnSquareMovingFinished, RandomCreate and RandomBomb
	/// push onto it after the move itself was recorded.
	/// </summary>
	Stack<ActionDescription> lastActionStack;
	private bool isBombInStack;

	/// <summary>
	/// Drops the oldest turns, so with maxReverseSteps 3 a fourth stored turn pushes out the first.
	/// </summary>
	private void AddToActionList(Stack<ActionDescription> actionStack){
		actionLinkedList.AddLast(actionStack);
		while (actionLinkedList.Count>maxReverseSteps){
			actionLinkedList.RemoveFirst();
		}
		UpdateReverseLabel();
	}

	private void CheckTarget(int value){
		bool needAdd = false;
		bool hit = false;
		// The settings container receives the tile number 2^(value+1); it returns true once the
		// goal is met, and it reports through needAdd and hit whether a target count changed.
		if (levelSettingsContainer.GetComponent<LevelSettingsContainer>().CheckTarget((int)Mathf.Pow(2f,(value+1)),out needAdd,out hit)){
			isWin = true;
			XTools.CodeToText(winLabel.GetComponent<UILabel>(),"Win");
			winLabel.SetActive(true);
			nextLevelButton.SetActive(true);
		}
		if (needAdd){
			// The AddTarget action lets Reverse call SubTarget with the same tile number.
			ActionDescription action = new ActionDescription();
			action.actionType = ActionType.AddTarget;
			action.value = (int)Mathf.Pow(2,value+1);
			lastActionStack.Push(action);
		}
		if (hit){
			audioTarget.Play();
		}
	}

	int lastStepStar = 3;

	/// <summary>
	/// Each call uses up one step through CheckSteps(1) and gets the star rating that remains. A
	/// win awards the rating kept from the previous call, which starts at 3. A rating of 0 or less
	/// ends the level as lost.
	/// </summary>
	private void CheckWin(){
		if ((levelSettingsContainer.activeSelf) && !isLose){
			int star = levelSettingsContainer.GetComponent<LevelSettingsContainer>().CheckSteps(1);
			if (isWin){
				bool isExtendBomb = false;
				if (Global.SharedGlobal.unlockedLevel <= level){
					Global.SharedGlobal.unlockedLevel = level+1;
				}
				// Stars are raised, never lowered, and reaching three stars on a level for the
				// first time gives one extra bomb, both now and in the stored count.
				if (Global.SharedGlobal.levelStarsArray[level] < lastStepStar){
					Global.SharedGlobal.levelStarsArray[level] = lastStepStar;
					if (lastStepStar == 3){
						isExtendBomb = true;
						numOfBomb ++;
						Global.SharedGlobal.bombs++;
					}
				}
				if (Global.SharedGlobal.levelHighScoreArray[level] < score){
					Global.SharedGlobal.levelHighScoreArray[level] = score;
				}
				SetWinPanel(isExtendBomb);
			}
			lastStepStar = star;
			if (star <= 0){
				isLose = true;
				if (!isWin){
					SetWinPanel(false);
					XTools.CodeToText(winLabel.GetComponent<UILabel>(),"Lose");
					winLabel.SetActive(true);
				}
			}
		}
	}

	void SetWinPanel(bool hasReward){
		panelWin.gameObject.SetActive(true);
		// Fills in the win or lose panel. On a win, the last level shows the button to free play
		// and other levels show the next-level button.
		panelWin.SetLevelName(level+"."+XTools.CodeToText("LvName"+level));
		panelWin.SetWin(isWin);
		panelWin.SetReward(hasReward);
		panelWin.scoreLabel.text = score.ToString();
		if (levelSettingsContainer.GetComponent<LevelSettingsContainer>().isNotLimited){
			panelWin.stepsLabel.text = XTools.CodeToText("Unlimited");
		} else {
			int curStep, maxStep;
			levelSettingsContainer.GetComponent<LevelSettingsContainer>().GetSteps(out curStep, out maxStep);
			panelWin.stepsLabel.text = curStep+"/"+maxStep;
		}
		if (!isWin){
			panelWin.SetStar(0);
		} else {
			panelWin.SetStar(lastStepStar);
		}
		if (isWin){
			if (level == Global.SharedGlobal.numOfLevels){
				panelWin.nextButton.SetActive(false);
				panelWin.goFreeButton.SetActive(true);
			} else {
				panelWin.goFreeButton.SetActive(false);
				panelWin.nextButton.SetActive(true);
			}
		}
		SaveSettings();
	}

	public void SetEndPanel(){
		// Experience is score / 100 with integer division, so a score of 2570 gives 25.
		if (Global.SharedGlobal.GainExp(score / 100)){
			panelEnd.levelUpSprite.SetActive(true);
		} else {
			panelEnd.levelUpSprite.SetActive(false);
		}
		panelEnd.gameObject.SetActive(true);
		panelEnd.levelNameLabel.text = Global.SharedGlobal.levelSettingsArray[level].levelName;
		panelEnd.scoreLabel.text = score.ToString();
		panelEnd.gainExpLabel.text = (score / 100).ToString();
		SaveSettings();
	}

	/// <summary>
	/// Runs once for each square that finishes animating, and once more from Reverse when nothing
	/// moves. The turn is closed only when numOfMovingSquare reaches 0.
	/// </summary>
	private void OnSquareMovingFinished(){
		if (Square.current != null) {
			// Merge sounds play for new values that are multiples of 3, at index newValue/3 - 1
			// limited to the last clip; value 6 plays clip 1.
			if ((Square.current.newValue >= 0) && ((Square.current.newValue % 3) == 0)) {
				int index = (Square.current.newValue / 3) - 1;
				if (index >= audioMergeArray.Length){
					index = audioMergeArray.Length - 1;
				}
				audioMergeArray[index].Play();
			}
			if ((levelSettingsContainer.activeSelf) && (!isWin) && (!isLose) && (Square.current.newValue >= 0)){
				CheckTarget(Square.current.newValue);
			}
			// Resetting newValue to -1 keeps a merged square from being scored against targets
			// again.
			if (Square.current.newValue >= 0){
				Square.current.newValue = -1;
			}
			--numOfMovingSquare;
		}
		if (numOfMovingSquare <= 0){
			status = Status.Idle;
			if (score > highScore) {
				highScore = score;
				highScoreLabel.text = highScore.ToString();
			}
			if (!isReversing) {
				CheckWin();
				if ( level > 0){
					// In level mode the step used by CheckWin is recorded so that undo can give it
					// back.
					ActionDescription stepAction = new ActionDescription();
					stepAction.value = 1;
					stepAction.actionType = ActionType.Step;
					lastActionStack.Push(stepAction);
				}
				// A live bomb ticks once per real turn; when its countdown reaches 0 it is cleared
				// from the grid. Its Destroy action is pushed only when the move itself did not
				// already record the bomb.
				if (isBombExisted) {
					bomb.GetComponent<Square>().CountDown();
					if ((bomb == null) || (bomb.GetComponent<Square>().countDownBomb <= 0)) {
						if (bomb != null) {
							audioBomb.Play();
							for (int i = 0; i < containerSize; i++) {
								for (int j = 0; j < containerSize; j++) {
									if (squareArray[i,j] == bomb) {
										squareArray[i,j] = null;
										if (!isBombInStack){
											ActionDescription bombAction = new ActionDescription();
											bombAction.value = -1;
											bombAction.x1 = i;
											bombAction.y1 = j;
											bombAction.x0 = i;
											bombAction.y0 = j;
											bombAction.destroyValue = -1;
											bombAction.actionType = ActionType.Destroy;
											lastActionStack.Push(bombAction);
										}
										break;
									}
								}
							}
							// A bomb that landed on a tile took it along: that cell is free for this turn's new tile.
							squareArray[bomb.GetComponent<Square>().x,bomb.GetComponent<Square>().y] = null;
						}
						bomb = null;
						isBombExisted = false;
						numOfNull ++;
						numOfSquare --;
					}
				}
				// Spawning after the explosion lets the freed cell receive the turn's new tile.
				RandomCreate();
			} else {
				if (isBombExisted && !isReversingTool){
					// Undo gives back the countdown tick taken on the move turn being undone.
					bomb.GetComponent<Square>().SetCountDown(bomb.GetComponent<Square>().countDownBomb+1);
				}
			}
			isReversing = false;
			if (!isLose) {
				// Undo turns also reach this lose check.
				CheckLoseAndCount();
			}
		}
	}


	/// <summary>
	/// Picks the n-th empty cell, counting through the grid x-major, with n random in [0,
	/// numOfNull). With 3 empty cells and n = 2, the third empty cell gets the tile. In endless
	/// mode every bombRate-th spawn places a bomb instead.
	/// </summary>
	private void RandomCreate(){
		if (level <= 0) {
			bombCount--;
			if (bombCount <= 0) {
				bombCount = bombRate;
				RandomBomb();
				return;
			}
		}
		if (numOfNull <= 0) {
			return;
		}
		int randomIndex = Random.Range(0,numOfNull);
		for (int i = 0; i < containerSize; i++) {
			for (int j = 0; j < containerSize; j++) {
				if (squareArray[i,j] == null) {
					if (randomIndex == 0) {
						int value = CreateSquare(i,j);
						// Spawns are not recorded while lastActionStack is still null, such as
						// Start's two initial tiles, so those cannot be undone.
						if (lastActionStack != null){
							ActionDescription generateAction = new ActionDescription();
							generateAction.value = value;
							generateAction.x1 = i;
							generateAction.y1 = j;
							generateAction.actionType = ActionType.Generate;
							lastActionStack.Push(generateAction);
						}
					}
					randomIndex--;
				}
			}
		}
	}
	
	private int CreateSquare(int x, int y){
		float rand = Random.Range(0f,1f);
		int value = 0;
		if (rand < rateOf4) {
			value = 1;
		}
		CreateSquare(x,y,value);
		return value;
	}
	
	private void CreateSquare(int x, int y, int value){
		CreateSquare(x,y,value,x,y);
	}
	
	/// <summary>
	/// Shows the new square at (x,y) but stores it at (x0,y0). Reverse uses this to rebuild a
	/// merged tile on the merge cell and then animate it back to its own cell.
	/// </summary>
	private void CreateSquare(int x, int y, int value, int x0, int y0){
		GameObject newSquare;
		if (value >= 0) {
			newSquare = Instantiate(square) as GameObject;
		} else {
			newSquare = Instantiate(bombPrefab) as GameObject;
		}
		squareArray[x0,y0] = newSquare;
		newSquare.transform.parent = container.transform;
		newSquare.GetComponent<Square>().SetValue(value);
		newSquare.GetComponent<Square>().SetTo(x,y);
		newSquare.GetComponent<Square>().PlayAppear();
		// Every square reports its finished animation to OnSquareMovingFinished.
		newSquare.GetComponent<Square>().onMovingFinished += OnSquareMovingFinished;
		// A negative value makes a bomb, which becomes the one tracked bomb and starts at
		// bombDefaultCount.
		if (value < 0) {
			newSquare.GetComponent<Square>().countDownBomb = bombDefaultCount;
			bomb = newSquare;
			isBombExisted = true;
		}
		numOfNull --;
		numOfSquare ++;
	}
	
	/// <summary>
	/// Uses the same n-th empty cell pick as RandomCreate. bombX and bombY keep the chosen cell
	/// after the loop.
	/// </summary>
	private void RandomBomb(){
		if (numOfNull <= 0) {
			return;
		}
		int randomIndex = Random.Range(0,numOfNull);
		for (int i = 0; i < containerSize; i++) {
			for (int j = 0; j < containerSize; j++) {
				if (squareArray[i,j] == null) {
					if (randomIndex == 0) {
						bombX = i;
						bombY = j;
					}
					randomIndex--;
				}
			}
		}
		CreateSquare(bombX,bombY,-1);
		if (lastActionStack != null){
			ActionDescription bombAction = new ActionDescription();
			bombAction.value = -1;
			bombAction.x1 = bombX;
			bombAction.y1 = bombY;
			// Recorded as a Generate with value -1, so undo clears isBombExisted and removes the
			// bomb.
			bombAction.actionType = ActionType.Generate;
			lastActionStack.Push(bombAction);
		}

	}
	public void EndGame() {
		isEnd = true;
		// Level mode shows the level panel and endless mode shows the end panel with experience.
		if (level > 0){
			SetWinPanel(false);
		} else {
			SetEndPanel();
		}
	}

	public void NewGame() {
		Application.LoadLevel(Application.loadedLevelName);
	}

	public void NextLevel(){
		// In level mode this moves to the next level; after the last level it switches to endless
		// mode (level 0) and reloads the scene.
		if (Global.SharedGlobal.gotoLevel > 0){
			Global.SharedGlobal.gotoLevel = level + 1;
			if (Global.SharedGlobal.gotoLevel > Global.SharedGlobal.numOfLevels){
				Global.SharedGlobal.gotoLevel = 0;
				Application.LoadLevel(Application.loadedLevelName);
				return;
			}
		}
		panelWin.gameObject.SetActive(false);
		taskDesc.GetComponent<TaskDesc>().SetLevel(Global.SharedGlobal.gotoLevel);
		taskDesc.SetActive(true);
	}

	public void ShowLevel(){
		taskDesc.GetComponent<TaskDesc>().SetLevel(Global.SharedGlobal.gotoLevel,false,true);
		taskDesc.SetActive(true);
	}

	public bool haveBomb(){
		return numOfBomb > 0;
	}

	/// <summary>
	/// Picking a bomb hides any running lose countdown, because using the bomb may free a cell.
	/// </summary>
	public bool PickBomb(Vector3 cursorPosition) {
		if ((numOfBomb <= 0) || (cursorStatus != CursorStatus.Idle)){
			return false;
		}
		Debug.Log ("PickBomb");
		if (loseCount.isCounting){
			loseCount.Hide();
		}
		cursorStatus = CursorStatus.PickingBomb;
		MoveBomb(cursorPosition);
		return true;
	}
	
	public bool UseBomb(Vector3 cursorPosition){
		// The drop cell is taken from the current mouse or touch position, converted into the
		// container's local space.
		Vector3 localPosition = GetScreenToGuiSpace(Input.mousePosition,container.transform,Camera.main);
		Debug.Log (localPosition);
		Debug.Log("UseBomb");
		cursorStatus = CursorStatus.Idle;
		BombLineX.SetActive(false);
		BombLineY.SetActive(false);
		// The last tile on the board is never removed.
		if (numOfSquare > 1) {
			Square[] squares = container.GetComponentsInChildren<Square>(true);
			foreach (Square squareElement in squares) {
				if (squareElement.IsIn(localPosition)){
					ActionDescription bombAction = new ActionDescription();
					bombAction.actionType = ActionType.ToolDestroy;
					bombAction.x1 = squareElement.x;
					bombAction.y1 = squareElement.y;
					bombAction.destroyValue = squareElement.value;
					// Removing the live bomb itself saves its countdown so undo can restore it
					// exactly.
					if (squareElement.gameObject == bomb){
						bombAction.bombCount = bomb.GetComponent<Square>().countDownBomb;
						isBombExisted = false;
						bomb = null;
					}
					numOfBomb --;
					// Free bombs are spent before the stored global count.
					if (numOfFreeBomb > 0){
						numOfFreeBomb --;
					} else {
						if (Global.SharedGlobal.bombs > 0){
							Global.SharedGlobal.bombs --;
						}
					}
					bombLabel.text = numOfBomb.ToString();
					// Each bomb use is stored as a turn of its own, so undo can bring back the
					// removed square.
					Stack<ActionDescription> bombActionStack = new Stack<ActionDescription>();
					bombActionStack.Push(bombAction);
					AddToActionList(bombActionStack);

					Destroy (squareElement.gameObject);
					numOfNull ++;
					numOfSquare --;
					audioBomb.Play();
					break;
				}
			}
		}

		CheckLoseAndCount();
		// When no bombs are left, the button's collider is turned off so it can no longer be
		// picked.
		if (numOfBomb <= 0) {
			bombButton.GetComponent<BoxCollider>().enabled = false;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Recomputes bombs after the stored count changes. Stored bombs re-enable the button and clear
	/// isLosing. With none stored, only the free bombs remain.
	/// </summary>
	public void UpdateBomb(){
		if (Global.SharedGlobal.bombs > 0) {
			numOfBomb = Global.SharedGlobal.bombs + numOfFreeBomb;
			bombLabel.text = numOfBomb.ToString();
			bombButton.GetComponent<BoxCollider>().enabled = true;
			isLosing = false;
		} else  if ((Global.SharedGlobal.bombs <= 0) && (numOfBomb > 0)){
			numOfBomb = numOfFreeBomb;
			bombLabel.text = numOfBomb.ToString();
			if (numOfBomb <= 0) {
				bombButton.GetComponent<BoxCollider>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Converts a world position to centred UI units: world to screen through the main camera, then
	/// to viewport through the NGUI camera, then offset by 0.5 and scaled by manualHeight (x also
	/// by the aspect). On a 16:9 screen with manualHeight 640, viewport (0.75, 0.5) gives about
	/// (284, 0).
	/// </summary>
	public Vector3 unityToUIPosition(Vector3 unityPosition){
		Vector3 viewportPoint = nguiCamera.ScreenToViewportPoint(Camera.main.WorldToScreenPoint(unityPosition));
		Vector3 uiPosition = new Vector3((viewportPoint.x - 0.5f) * uiRoot.manualHeight * Screen.width/Screen.height,(viewportPoint.y - 0.5f) * uiRoot.manualHeight,0);
		
		return uiPosition;
	}

	public void MoveBomb(Vector3 cursorPosition){
		if (cursorStatus != CursorStatus.PickingBomb){
			return;
		}
		Vector3 localPosition = GetScreenToGuiSpace(Input.mousePosition,container.transform,Camera.main);
		// A guide line is shown only while the pointer is within the board's half-extent on the
		// other axis, which is 2 units for a 4-cell board with squareSize 1.
		if ((localPosition.x < (-(containerSize * squareSize)/2f)) || (localPosition.x > (containerSize * squareSize)/2f)){
			BombLineY.SetActive(false);
		} else {
			BombLineY.SetActive(true);
		}

		if ((localPosition.y < (-(containerSize * squareSize)/2f)) || (localPosition.y > (containerSize * squareSize)/2f)){
			BombLineX.SetActive(false);
		} else {
			BombLineX.SetActive(true);
		}
		
		// Snaps the guide lines to cell centres: with squareSize 1, x = -0.3 floors to -1 and
		// becomes -0.5.
		float y = Mathf.Floor(localPosition.y/squareSize) * squareSize + 0.5f * squareSize;
		float x = Mathf.Floor(localPosition.x/squareSize) * squareSize + 0.5f * squareSize;

		BombLineX.transform.localPosition = new Vector3(BombLineX.transform.localPosition.x,y,BombLineX.transform.localPosition.z);
		BombLineY.transform.localPosition = new Vector3(x,BombLineY.transform.localPosition.y,BombLineY.transform.localPosition.z);
		
	}
	
	
	public void MovePlus(Vector3 cursorPosition){
		if (cursorStatus != CursorStatus.PickingPlus){
			return;
		}
		Vector3 localPosition = GetScreenToGuiSpace(Input.mousePosition,container.transform,Camera.main);
		if ((localPosition.x < (-(containerSize * squareSize)/2f)) || (localPosition.x > (containerSize * squareSize)/2f)){
			PlusLineY.SetActive(false);
		} else {
			PlusLineY.SetActive(true);
		}
		
		if ((localPosition.y < (-(containerSize * squareSize)/2f)) || (localPosition.y > (containerSize * squareSize)/2f)){
			PlusLineX.SetActive(false);
		} else {
			PlusLineX.SetActive(true);
		}


		float y = Mathf.Floor(localPosition.y/squareSize) * squareSize + 0.5f * squareSize;
		float x = Mathf.Floor(localPosition.x/squareSize) * squareSize + 0.5f * squareSize;
		PlusLineX.transform.localPosition = new Vector3(PlusLineX.transform.localPosition.x,y,PlusLineX.transform.localPosition.z);
		PlusLineY.transform.localPosition = new Vector3(x,PlusLineY.transform.localPosition.y,PlusLineY.transform.localPosition.z);
		
	}

	private PlusDrag usingPlus;

	/// <summary>
	/// Clamps the screen point into the viewport before converting it, so a pointer off screen maps
	/// to the nearest edge, and then expresses it in localSpace.
	/// </summary>
	public static Vector3 GetScreenToGuiSpace(Vector3 pos, Transform localSpace, Camera cameraNGUI)
	{
		pos.x = Mathf.Clamp01(pos.x / cameraNGUI.pixelWidth);
		pos.y = Mathf.Clamp01(pos.y / cameraNGUI.pixelHeight);
		Vector3 target = cameraNGUI.ViewportToWorldPoint(pos);
		return localSpace.InverseTransformPoint(target);
	}

	public bool havePlus(){
		return numOfPlus > 0;
	}

	public bool PickPlus(Vector3 cursorPosition) {
		if ((numOfPlus <= 0) || (cursorStatus != CursorStatus.Idle)){
			return false;
		}
		// The tool being dragged is taken from PlusDrag.current when it is picked.
		usingPlus = PlusDrag.current;
		cursorStatus = CursorStatus.PickingPlus;
		MovePlus(cursorPosition);
		return true;
	}

	public bool UsePlus(Vector3 cursorPosition) {
		Vector3 localPosition = GetScreenToGuiSpace(Input.mousePosition,container.transform,Camera.main);
		Debug.Log (localPosition);
		cursorStatus = CursorStatus.Idle;
		PlusLineX.SetActive(false);
		PlusLineY.SetActive(false);
		int x,y;
		PositionToIndex(localPosition,out x ,out y);
		// A plus tile can only be placed on an empty cell inside the board; a drop elsewhere
		// places nothing and uses up no tool.
		if ((x >= 0) && (x < containerSize) && (y >=0 )&& (y < containerSize) && (squareArray[x,y] == null)){
			CreateSquare(x,y,usingPlus.value);
			// The sound index comes from valueOfPlus rather than from the placed tile, and it is
			// skipped when the index is negative.
			int index = (valueOfPlus / 3) - 1;
			if (index >= audioMergeArray.Length){
				index = audioMergeArray.Length - 1;
			}
			if (index >= 0){
				audioMergeArray[index].Play();
			}
			usingPlus.DisableTool();
			plusLabel.text = numOfPlus.ToString();
			ActionDescription action = new ActionDescription();
			action.actionType = ActionType.Generate;
			action.x1 = x;
			action.y1 = y;
			action.value = squareArray[x,y].GetComponent<Square>().value;
			Stack<ActionDescription> plusStack = new Stack<ActionDescription>();
			plusStack.Push(action);
			AddToActionList(plusStack);
			// A target count raised by the placed tile is recorded in this turn's stack too.
			lastActionStack = plusStack;
			if ((levelSettingsContainer.activeSelf) && (!isWin) && (!isLose)){
				CheckTarget(usingPlus.value);
			}
			// Placing a plus tile counts as a turn, so it uses up a step and can win or lose the
			// level.
			CheckWin();
			// The step that CheckWin used up is recorded as well, so undo gives it back.
			if ( level > 0){
				ActionDescription stepAction = new ActionDescription();
				stepAction.value = 1;
				stepAction.actionType = ActionType.Step;
				plusStack.Push(stepAction);
			}
			CheckLoseAndCount();
		}
		return true;
	}

	/// <summary>
	/// Rounds a local position to a cell index. With containerSize 4 and squareSize 1, x = -0.5
	/// gives (-0.5 + 1.5) / 1 = 1.
	/// </summary>
	public void PositionToIndex(Vector3 position, out int x, out int y) {
		x = Mathf.RoundToInt((position.x+(containerSize-1)*squareSize/2f)/squareSize);
		y = Mathf.RoundToInt((position.y+(containerSize-1)*squareSize/2f)/squareSize);
	}

	public void GotoMenu(){
		Application.LoadLevel(menuScene);
	}

	private bool isReversing;
	private bool isReversingTool;

	/// <summary>
	/// Undo needs a stored turn, no animation in progress, and both a global undo and a per-round
	/// undo left. An empty stack still uses up the undo.
	/// </summary>
	public void Reverse(){
		if ((actionLinkedList.Count <= 0) || (status == Status.Moving) || (Global.SharedGlobal.undos <= 0) || (leftReverseSteps <= 0)){
			return;
		}
		Stack<ActionDescription> actionStack = actionLinkedList.Last.Value;
		actionLinkedList.RemoveLast();
		leftReverseSteps --;
		usedReverseSteps ++;
		Global.SharedGlobal.undos --;
		UnityEngine.Debug.Log("actionLinkedList.Count "+actionLinkedList.Count);

		UpdateReverseLabel();
		if (actionStack.Count <= 0){
			return;
		}
		
		status = Status.Moving;
		
		isReversing = true;
		// The turn's first action (the stack's last) tells a bomb or plus tool turn, which made
		// neither a bomb tick nor a spawn to wind back.
		isReversingTool = (actionStack.Last().actionType == ActionType.ToolDestroy) || (actionStack.Last().actionType == ActionType.Generate);
		// In endless mode an undone move gives back one bomb spawn count. Past bombRate it wraps
		// around: with 20, a count of 21 becomes 1.
		if ((level <= 0) && !isReversingTool) {
			bombCount++;
			if (bombCount > bombRate) {
				bombCount %= bombRate;
			}
		}
		if (loseCount.isCounting){
			loseCount.Hide();
		}
		// Actions are popped in reverse order, so the spawned tile is removed before the moved
		// tiles return to their cells.
		while (actionStack.Count > 0) {
			ActionDescription action = actionStack.Pop();
			switch (action.actionType){
			case ActionType.Generate:
				if (action.value < 0){
					isBombExisted = false;
					bomb = null;
				}
				// Removes a spawned or placed square. A bomb spawn also clears the tracked bomb.
				squareArray[action.x1,action.y1].GetComponent<Square>().PlayDisappear();
				squareArray[action.x1,action.y1] = null;
				numOfNull ++;
				numOfSquare --;
				break;
			case ActionType.Move:
				squareArray[action.x1,action.y1].GetComponent<Square>().MoveTo(action.x0,action.y0);
				squareArray[action.x0,action.y0] = squareArray[action.x1,action.y1];
				squareArray[action.x1,action.y1] = null;
				numOfMovingSquare ++;
				break;
			case ActionType.Merge:
				// Rebuilds the tile that slid into the merge, animates it back to its starting
				// cell, and restores the surviving tile's old value.
				CreateSquare(action.x1,action.y1,action.value,action.x0,action.y0);
				squareArray[action.x0,action.y0].GetComponent<Square>().MoveTo(action.x0,action.y0);

				squareArray[action.x1,action.y1].GetComponent<Square>().SetValue(action.destroyValue);

				numOfMovingSquare ++;
				break;
			case ActionType.Destroy:
				// Rebuilds a bomb that exploded with countdown 0. The reversing branch of
				// OnSquareMovingFinished then adds 1, back to the 1 it had before that turn. The
				// tile it destroyed is rebuilt too.
				CreateSquare(action.x1,action.y1,action.value,action.x0,action.y0);
				if ((action.x0!=action.x1)||(action.y0!=action.y1)){
					squareArray[action.x0,action.y0].GetComponent<Square>().MoveTo(action.x0,action.y0);
					numOfMovingSquare ++;
				}
				squareArray[action.x0,action.y0].GetComponent<Square>().SetCountDown(0);
				if (action.destroyValue >= 0){
					CreateSquare(action.x1,action.y1,action.destroyValue,action.x1,action.y1);
				}
				break;
			case ActionType.ToolDestroy:
				// Rebuilds a square removed by the bomb tool; if it was the live bomb, its saved
				// countdown is restored as well.
				CreateSquare(action.x1,action.y1,action.destroyValue,action.x1,action.y1);
				if (action.destroyValue < 0){
					isBombExisted = true;
					bomb = squareArray[action.x1,action.y1];
					squareArray[action.x1,action.y1].GetComponent<Square>().SetCountDown(action.bombCount);
				}
				break;
			case ActionType.Step:
				levelSettingsContainer.GetComponent<LevelSettingsContainer>().CheckSteps(-1);
				break;
			case ActionType.AddTarget:
				levelSettingsContainer.GetComponent<LevelSettingsContainer>().SubTarget(action.value);
				break;
			default:
				break;
			}
		}
		audioUndo.Play();
		// When no square needs to animate, OnSquareMovingFinished is called directly with no
		// current square, so it only finishes the turn.
		if (numOfMovingSquare <= 0){
			Square.current = null;
			OnSquareMovingFinished();
		}
	}

	public void CheckLoseAndCount(){
		if (!CheckLose()){
			return;
		}
		// Restarts the lose countdown. isNoBomb and isLosing are set when the player has no bombs
		// and no usable undo.
		loseCount.count = defaultLoseCount;
		if ((numOfBomb <= 0) && ((actionLinkedList.Count <= 0) || (Global.SharedGlobal.undos <= 0) || (leftReverseSteps <= 0))){
			loseCount.isNoBomb = true;
			isLosing = true;
		} else {
			loseCount.isNoBomb = false;
		}
		// Turning the countdown object off and on makes Unity run its disable and enable handling
		// again, even if it was already active.
		loseCount.gameObject.SetActive(false);
		loseCount.gameObject.SetActive(true);
	}

	/// <summary>
	/// Used after store changes: recounts bombs, restores the undo allowance if the owned undos
	/// cover what is left, and ends the game when the board is stuck and nothing is left to use.
	/// </summary>
	public void CheckLoseFromStore(){
		UpdateBomb();
		if (Global.SharedGlobal.undos >= maxReverseSteps-usedReverseSteps){
			leftReverseSteps = maxReverseSteps-usedReverseSteps;
		}
		UpdateReverseLabel();
		if (!CheckLose()){
			return;
		}
		if (numOfBomb <= 0){
			if ((actionLinkedList.Count <= 0) || (Global.SharedGlobal.undos <= 0) || (leftReverseSteps <= 0)){
				EndGame();
			}
		}
	}

	public bool CheckLose(){
		// A bomb at countdown 1 will clear its cell on the next turn, so the board is not treated
		// as stuck.
		if ((isBombExisted) && (bomb.GetComponent<Square>().countDownBomb == 1)){
			return false;
		}
		if (numOfNull > 0) {
			return false;
		}
		
		// A full board is stuck only when no two neighbours to the right or above share a value.
		// Checking those two directions covers every adjacent pair.
		for (int i = 0; i < containerSize; i++) {
			for (int j = 0; j < containerSize; j++) {
				if ((i < (containerSize -1)) && (squareArray[i,j].GetComponent<Square>().value == squareArray[i+1,j].GetComponent<Square>().value)){
					return false;
				}
				if ((j < (containerSize -1)) && (squareArray[i,j].GetComponent<Square>().value == squareArray[i,j+1].GetComponent<Square>().value)){
					return false;
				}
			}
		}
		return true;
	}

	private void UpdateReverseLabel(){
		reverseStepLabel.text = leftReverseSteps.ToString();
	}
	
	private void OnApplicationQuit(){
		SaveSettings();
	}

	private void OnApplicationPause(){
	}

	private void CheckDailyGift(){
		print("UnbiasedTime.Instance.Now - 1970 = "+(int)(timeNow - new System.DateTime(1970,1,1,0,0,0,0)).TotalHours+"h = "+(int)(timeNow - new System.DateTime(1970,1,1,0,0,0,0)).TotalSeconds+"s");
		print("UnbiasedTime.Instance.Now = "+timeNow);
		// Times are whole hours since the Unix epoch. The first gift comes when none has been
		// recorded. After that a gift needs at least 22 more hours, such as 400000 to 400022. A
		// clock that went backwards only resets the mark. All gifts stop once totalGift reaches
		// 30.
		if ((Global.SharedGlobal.lastDailyGift < 0) && (Global.SharedGlobal.totalGift < 30)){
			Global.SharedGlobal.lastDailyGift = (int)((timeNow - new System.DateTime(1970,1,1,0,0,0,0)).TotalHours);
			Global.SharedGlobal.awardDailyGift = true;
		} else {
			int nowHours = (int)((timeNow - new System.DateTime(1970,1,1,0,0,0,0)).TotalHours);
			print("nowHours "+nowHours+" "+Global.SharedGlobal.lastDailyGift);
			if (nowHours < Global.SharedGlobal.lastDailyGift){
				Global.SharedGlobal.lastDailyGift = nowHours;
			} else if ((nowHours >= Global.SharedGlobal.lastDailyGift + 22) && (Global.SharedGlobal.totalGift < 30)){
				Global.SharedGlobal.lastDailyGift = nowHours;
				Global.SharedGlobal.awardDailyGift = true;
			}
		}
	}

	/// <summary>
	/// Called from the panels, quit and destroy. haveSaved makes the play time, experience, high
	/// score and bomb changes apply only once per scene, while prefs are written on every call.
	/// </summary>
	private void SaveSettings(){
		if (!haveSaved){
			haveSaved = true;
			Global.SharedGlobal.playTime += Time.timeSinceLevelLoad;
			// After EndGame the end panel has already given experience, so it is not given again
			// here.
			if (!isEnd) {
				Global.SharedGlobal.GainExp(score / 100);
			}
			if ((level <= 0) && (Global.SharedGlobal.highScore < highScore)){
				Global.SharedGlobal.highScore = highScore;
				Global.SharedGlobal.SubmitScore(Global.SharedGlobal.highScore);
			}
			// Only bought bombs are stored: with 4 total and 1 free, 3 are saved.
			if (numOfBomb > numOfFreeBomb){
				Global.SharedGlobal.bombs = numOfBomb - numOfFreeBomb;
			} else {
				Global.SharedGlobal.bombs = 0;
			}
		}
		Global.SharedGlobal.SavePrefs();
	}

	private void OnDestroy(){
		// Leaving the scene sets the big ad flag, checks the daily gift and saves.
		Global.SharedGlobal.toShowBigAd = true;
		CheckDailyGift();
		SaveSettings();
	}
};
