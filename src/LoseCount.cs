/*
 * Counts down count seconds before ending the game, pulsing the number each time the shown whole
 * second changes and showing askBuy when isNoBomb is set. At zero, or when EndGame is called, it
 * calls the game controller's EndGame and fades out; Disable removes it without fading.
 */
using UnityEngine;

public class LoseCount : MonoBehaviour {

    public UILabel label;
    public TweenScale tweenScale;

    public TweenAlpha tweenAlpha;

    public string str1 = "游戏将在";
    public string str2 = "秒后结束";

    public bool isCounting = false;

    public float count = 15;

    public GameController gameController;

    public bool isNoBomb;

    public GameObject askBuy;
    public GameObject countSprite;
    public GameObject endButton;

    int lastCount;

    void OnEnable()
    {
        tweenAlpha.enabled = false;

        // Puts the sprite back to the tweens' start scale and alpha before replaying; count itself
        // is not reset here, so re-enabling goes on from the remaining time.
        countSprite.transform.localScale = tweenScale.from;
        countSprite.GetComponent<UI2DSprite>().color = new Color(countSprite.GetComponent<UI2DSprite>().color.r, countSprite.GetComponent<UI2DSprite>().color.g, countSprite.GetComponent<UI2DSprite>().color.b, tweenAlpha.from);

        tweenScale.tweenFactor = 0;
        tweenScale.Play();
        UpdateLabel();
        isCounting = true;

        endButton.SetActive(true);

        if (isNoBomb)
        {
            askBuy.SetActive(true);
        }
        else
        {
            askBuy.SetActive(false);
        }
    }

    void Start()
    {
    }

    void UpdateLabel()
    {
        // Replays the pulse only when the rounded-up second changes; e.g. 14.3 shows 15 until
        // count reaches 14.0.
        if(Mathf.CeilToInt(count) != lastCount)
        {
            countSprite.transform.localScale = tweenScale.from;
            tweenScale.tweenFactor = 0;
            tweenScale.Play();
            lastCount = Mathf.CeilToInt(count);
        }

        label.text = string.Format(XTools.CodeToText("GameEnd"),lastCount.ToString());
    }

    void Update()
    {
        if(isCounting)
        {
            count -= Time.deltaTime;
            UpdateLabel();

            // Hide clears isCounting, so EndGame runs once per countdown.
            if(count <= 0)
            {
                EndGame();
            }
        }
    }

    public void EndGame()
    {
        gameController.EndGame();
        Hide();
    }

    public void Hide()
    {
        endButton.SetActive(false);
        if(gameObject.activeSelf)
        {
            tweenAlpha.tweenFactor = 0;
            tweenAlpha.Play();
        }

        isCounting = false;
        askBuy.SetActive(false);
    }

    /// <summary>
    /// Deactivates at once without the fade that Hide plays.
    /// </summary>
    public void Disable()
    {
        isCounting = false;
        gameObject.SetActive(false);
    }

}
