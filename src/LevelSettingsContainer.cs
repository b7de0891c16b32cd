/*
 * Tracks the goals of the level chosen in Global.gotoLevel during play: the remaining steps, which
 * it turns into a 3, 2, 1 or 0 star result, and a counter for each target tile value. Callers
 * report moves through CheckSteps and gained or lost values through CheckTarget and SubTarget.
 * CheckTarget reports the win once completed targets reach targetsCount. With no level chosen, the
 * object disables itself.
 */
using UnityEngine;

public class LevelSettingsContainer : MonoBehaviour {

    public SpriteDefine spriteDefine;

    public UILabel stepsLimitLabel;
    public UILabel[] targetLabelsArray;
    public UILabel[] numOfTargetLabelsArray;
    public UI2DSprite[] targetSpriteArray;

    Global.LevelSettingsClass levelSettings;

    public bool isWin;
    public bool isLose;

    int numOfCompleted;

    int stepsLeft;
    int steps2Star;
    int steps1Star;
    public bool isNotLimited;

    /// <summary>
    /// Progress per target slot; three slots, matching the up to three targets read from XML.
    /// </summary>
    int[] numTargetArray = new int[3];


	void Start () 
    {
        if (Global.SharedGlobal.gotoLevel > 0)
        {
            levelSettings = Global.SharedGlobal.levelSettingsArray[Global.SharedGlobal.gotoLevel];

            stepsLeft = levelSettings.stepsLimit;

            // A limit of 0 means unlimited moves.
            if (stepsLeft == 0)
            {
                isNotLimited = true;
                stepsLimitLabel.text = XTools.CodeToText("Unlimited");
            }
            else
            {
                // Grace steps: e.g. stepsLimit 100 gives steps2Star 5 and steps1Star 10, with
                // minimums of 1 and 2. The label shows stepsLeft plus steps1Star, so it starts at
                // 110 and reads 0 exactly when the level is lost.
                steps2Star = (int)(levelSettings.stepsLimit * 0.05f);
                if (steps2Star < 1)
                {
                    steps2Star = 1;
                }
                steps1Star = (int)(levelSettings.stepsLimit * 0.1f);
                if (steps1Star < 2)
                {
                    steps1Star = 2;
                }
                stepsLimitLabel.text = (stepsLeft + steps1Star).ToString();
            }

            int i = 0;
            foreach (var target in levelSettings.levelTargetsList)
            {
                if (target.value > 0)
                {
                    targetLabelsArray[i].text = target.value.ToString();
                    numOfTargetLabelsArray[i].text = "0/" + target.num;
                    // The sprite index comes from the power of two, e.g. value 2 gives 0 and value
                    // 8 gives 2, and a tool sprite is used when one is defined. Only targets with
                    // a positive value take a label slot.
                    int targetIndex = Mathf.RoundToInt(Mathf.Log(target.value, 2)) - 1;
                    if (spriteDefine.spriteInfoArray[targetIndex].toolSprite != null)
                    {
                        targetSpriteArray[i].sprite2D = spriteDefine.spriteInfoArray[targetIndex].toolSprite;
                    }
                    else
                    {
                        targetSpriteArray[i].sprite2D = spriteDefine.spriteInfoArray[targetIndex].sprite;
                    }
                    numTargetArray[i] = 0;

                    targetSpriteArray[i].gameObject.SetActive(true);

                    i++;
                }
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Both outputs include the steps1Star grace, matching the label.
    /// </summary>
    public void GetSteps(out int stepsLeft, out int stepsLimit)
    {
        stepsLeft = this.stepsLeft + steps1Star;
        stepsLimit = levelSettings.stepsLimit + steps1Star;
    }

    /// <summary>
    /// Subtracts the used steps and grades the result. With steps2Star 5 and steps1Star 10,
    /// stepsLeft above 0 gives 3, 0 to -4 gives 2, -5 to -9 gives 1, and -10 or less sets isLose
    /// and gives 0. Unlimited levels always give 3.
    /// </summary>
    public int CheckSteps(int step)
    {
        if (isNotLimited) return 3;
        stepsLeft -= step;
        stepsLimitLabel.text = (stepsLeft + steps1Star).ToString();
        if (stepsLeft > 0)
        {
            return 3;
        }
        else if (stepsLeft > -steps2Star)
        {
            return 2;
        }
        else if (stepsLeft > -steps1Star)
        {
            return 1;
        }
        else
        {
            isLose = true;
            return  0;
        }
    }

    /// <summary>
    /// Takes one count back from the first target with this value, never below 0. If that target
    /// was full, it stops counting as completed and its label turns black again.
    /// </summary>
    public void SubTarget(int value)
    {
        int i = 0;
        foreach (var target in levelSettings.levelTargetsList)
        {
            if (target.value == value)
            {
                if (numTargetArray[i] > 0)
                {
                    if (numTargetArray[i] == target.num)
                    {
                        numOfCompleted --;
                    }
                    numTargetArray[i]--;
                    numOfTargetLabelsArray[i].text = numTargetArray[i] + "/" + target.num;
                    numOfTargetLabelsArray[i].color = Color.black;
                }
                break;
            }
            i++;
        }
    }

    /// <summary>
    /// Adds one to the first target matching value unless it is already full. isAdded tells whether
    /// it counted and finishedTarget whether this call filled the target. Returns true once
    /// completed targets reach targetsCount. After a win it keeps returning true, and after a loss
    /// false, without counting.
    /// </summary>
    public bool CheckTarget(int value,out bool isAdded,out bool finishedTarget)
    {
        isAdded = false;
        finishedTarget = false;
        
        if (isWin) return isWin;
        if (isLose) return false;

        int i = 0;
        foreach (var target in levelSettings.levelTargetsList)
        {
            if (target.value == value)
            {
                if (numTargetArray[i] < target.num)
                {
                    isAdded = true;
                    numTargetArray[i]++;
                    numOfTargetLabelsArray[i].text = numTargetArray[i] + "/" + target.num;
                    if (numTargetArray[i] == target.num)
                    {
                        numOfTargetLabelsArray[i].color = Color.green;
                        finishedTarget = true;
                    }
                    if (numTargetArray[i] == target.num)
                    {
                        numOfCompleted++;
                        if (numOfCompleted >= levelSettings.targetsCount)
                        {
                            return true;
                        }
                    }
                }

                break;
            }

            i++;
        }


        return false;
    }

	void Update () 
    {
	    
	}
}
