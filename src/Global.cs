/*
 * Holds the game's shared state in a single instance that the static field creates, and loads it
 * in its constructor. It reads level goals, level texts and player ranks from XML resources, then
 * saved progress from PlayerPrefs, then hooks up leaderboards and the store callbacks. The Android
 * and iOS purchase callbacks lead to ConsumeProduct, which credits bombs, undos or the ad-free
 * flag and writes everything back through SavePrefs. Other scripts read and change the public
 * fields directly and call SavePrefs to persist them. Per-level arrays have numOfLevels+1 slots so
 * that a level number can be used directly as the index.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class Global
{
    #region Singleton

    /// <summary>
    /// Built by the static initializer, so the constructor and all of its loading finish before
    /// SharedGlobal is first used.
    /// </summary>
    private static Global __sharedGlobal = new Global();

    public static Global SharedGlobal
    {
        get
        {
            return __sharedGlobal;
        }
    }
    #endregion

    /// <summary>
    /// The order matters: ReadXML sets numOfLevels and creates levelSettingsArray, ReadLevelDescXML
    /// fills in that array, and ReadPrefs uses numOfLevels to size the score and star arrays.
    /// </summary>
    private Global()
    {
        xmlPath = Application.streamingAssetsPath + "/";
        ReadXML();
        ReadLevelDescXML();
        ReadPlayerLevelXML();
        ReadPrefs();
        
        InitLeaderboards();
        InitIAP();    
    }

    #region leader boards
    /// <summary>
    /// Subscribes before connecting so the connected event reaches OnPlayerConnected; if the
    /// connection is already up, the leaderboards are loaded right away.
    /// </summary>
    private void InitLeaderboards()
    {
        GooglePlayConnection.instance.addEventListener("player_connected", OnPlayerConnected);

        if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
        {
            OnPlayerConnected();
        }
        else
        {
            GooglePlayConnection.instance.connect();
        }
    }

    private void OnPlayerConnected()
    {
        GooglePlayManager.instance.loadLeaderBoards();
    }

    /// <summary>
    /// Requests scores only when authentication reported success.
    /// </summary>
    private void AuthenticateProcess(bool success)
    {
        if (success)
        {
            Social.LoadScores("2048_HIGH_SCORE", null);
        }
    }

    /// <summary>
    /// The score goes to the board as given; it is not compared with highScore here.
    /// </summary>
    public void SubmitScore(int score)
    {
        GooglePlayManager.instance.submitScore("leaderboard_high_score", score);
    }

    public void ShowHighScore()
    {
        GooglePlayManager.instance.showLeaderBoard("leaderboard_high_score");
    }
    #endregion

    #region IAP
    /// <summary>
    /// Clears the restore state before asking the store. OnIOSAppTransaction then adds a title for
    /// each restored product, and OnIOSRestoreComplete sets the two flags that callers can read to
    /// learn whether the restore ended and how.
    /// </summary>
    public void IOSRestorePurchase()
    {
        if (restoredThings == null)
        {
            restoredThings = new List<string>();
        }
        restoredThings.Clear();
        isRestoreCompleted = false;
        isRestoreSuccess = false;
        IOSInAppPurchaseManager.instance.restorePurchases();
    }

    void OnIOSRestoreComplete(ISN_Result result)
    {
        isRestoreCompleted = true;
        isRestoreSuccess = result.IsSucceeded;
    }

    /// <summary>
    /// Purchased and Restored transactions both go to ConsumeProduct, and restores also record the
    /// product title. isPurchasing is cleared for every state, failed ones included.
    /// </summary>
    void OnIOSAppTransaction(IOSStoreKitResponse response)
    {      
        Debug.Log("OnIOSAppTransaction " + response.productIdentifier + " " + response.state);
        
        if (response.state == InAppPurchaseState.Purchased)
        {
            ConsumeProduct(response.productIdentifier);
        }
        else if (response.state == InAppPurchaseState.Restored)
        {
            ConsumeProduct(response.productIdentifier);
            restoredThings.Add(IOSInAppPurchaseManager.instance.GetProductById(response.productIdentifier).title);
        }
        isPurchasing = false;       
    }

    /// <summary>
    /// On success the SKU goes to ProcessPurchase, which either clears isPurchasing itself (no_ad)
    /// or leaves that to OnAndroidProductConsumed. On failure it is cleared here.
    /// </summary>
    void OnAndroidProductPurchased(BillingResult result)
    {
        if (result.isSuccess)
        {
            ProcessPurchase(result.purchase.SKU);                       
        }
        else
        {
            Debug.Log("Purchased failed");
            isPurchasing = false;
        }
        
		Debug.Log("Purchased Responce: " + result.response.ToString() + " " + result.message);      
        Debug.Log(result.purchase.originalJson);
    }
    /// <summary>
    /// no_ad is credited at once. Every other SKU is first consumed with the store and is credited
    /// only when the consume callback reports success, so the credit follows the store's consume
    /// result.
    /// </summary>
    private void ProcessPurchase(string productId)
    {
        if (productId.CompareTo("no_ad") == 0)
        {
            ConsumeProduct(productId);
            isPurchasing = false;
        }
        else
        {        
            AndroidInAppPurchaseManager.instance.consume(productId);
        }
    }
    /// <summary>
    /// Credits the product only when the store confirmed the consume; isPurchasing is cleared
    /// either way.
    /// </summary>
    void OnAndroidProductConsumed(BillingResult result)
    {
        if (result.isSuccess)
        {
            ConsumeProduct(result.purchase.SKU);
        }
        isPurchasing = false;

		Debug.Log("Cousume Responce: " + result.response.ToString() + " " + result.message);
    }
    /// <summary>
    /// Maps an exact product id to its reward, e.g. undo_10 adds 10 to undos and no_ad sets noAds.
    /// All prefs are saved afterwards, even for an unknown id, so a credit survives a restart.
    /// </summary>
    void ConsumeProduct(string productId)
    {

        if(productId.CompareTo("bomb_1") == 0)
        {
            bombs += 1;
        }
        else if(productId.CompareTo("bomb_10") == 0)
        {
            bombs += 10;
        }
        else if(productId.CompareTo("bomb_50") == 0)
        {
            bombs += 50;
        }
        else if(productId.CompareTo("bomb_5") == 0)
        {
            bombs += 5;
        }
        else if(productId.CompareTo("bomb_250") == 0)
        {
            bombs += 250;
        }
        else if (productId.CompareTo("undo_1") == 0)
        {
            undos += 1;
        }
        else if (productId.CompareTo("undo_10") == 0)
        {
            undos += 10;
        }
        else if (productId.CompareTo("undo_50") == 0)
        {
            undos += 50;
        }
        else if (productId.CompareTo("undo_5") == 0)
        {
            undos += 5;
        }
        else if (productId.CompareTo("undo_250") == 0)
        {
            undos += 250;
        }
        else if (productId.CompareTo("no_ad") == 0)
        {
            noAds = true;
        }
        else
        {
            Debug.Log("unknown product id");
        }

        SavePrefs();
    }

    /// <summary>
    /// Registers the store callbacks before loadStore so the Android setup result reaches
    /// OnBillingConnected. The iOS handlers are only attached here; this method starts no iOS
    /// request.
    /// </summary>
    void InitIAP()
    {
        Debug.Log("InitIAP");
       

        AndroidInAppPurchaseManager.ActionProductPurchased += OnAndroidProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnAndroidProductConsumed;

        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

        IOSInAppPurchaseManager.OnTransactionComplete += OnIOSAppTransaction;
        IOSInAppPurchaseManager.OnRestoreComplete += OnIOSRestoreComplete;

        AndroidInAppPurchaseManager.instance.loadStore();
    }

    /// <summary>
    /// Handles setup once: it unsubscribes itself and, on success, asks for product details, whose
    /// result arrives in OnRetrieveProducDetails.
    /// </summary>
    private void OnBillingConnected(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
        if (result.isSuccess)
        {
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProducDetails;
            AndroidInAppPurchaseManager.instance.retrieveProducDetails();
        } 
		Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
    }
    /// <summary>
    /// Each purchase still held in the store inventory goes through ProcessPurchase. That sets
    /// no_ad again, and consumes and then credits any consumable that is still unconsumed.
    /// </summary>
    void OnRetrieveProducDetails(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProducDetails;
        if (result.isSuccess)
        {
            foreach (GooglePurchaseTemplate item in AndroidInAppPurchaseManager.instance.inventory.purchases)
            {                
                ProcessPurchase(item.SKU);
            }
        }
    }

    #endregion IAP

    #region PLAYER_PREFS_READ_SAVE
    /// <summary>
    /// On a first launch the defaults apply: 3 bombs, 3 undos, level 1 unlocked, audio on and
    /// firstTime true. Assigning IsAudioOn goes through its setter, so the listener volume is also
    /// applied here.
    /// </summary>
    private void ReadPrefs()
    {
        totalGift = PlayerPrefs.GetInt("TotalGift", 0);
        lastDailyGift = PlayerPrefs.GetInt("LastDailyGift", -1);
        playTime = PlayerPrefs.GetFloat("PlayTime",0);
        noAds = PlayerPrefs.GetInt("NoAds", 0) > 0;
        firstTime = PlayerPrefs.GetInt("FirstTime", 1) > 0;
        IsAudioOn = PlayerPrefs.GetInt("Audio", 1) > 0;
        unlockedLevel = PlayerPrefs.GetInt("UnlockedLevel",1);
        highScore = PlayerPrefs.GetInt("HIGH_SCORE",0);

        // One slot per level number from 0 to numOfLevels, so ReadXML must already have set
        // numOfLevels.
        levelHighScoreArray = new int[numOfLevels + 1];
        levelStarsArray = new int[numOfLevels + 1];

        // Only the score key is checked; whether it exists decides if both arrays are parsed or
        // both stay 0.
        if (!PlayerPrefs.HasKey("LevelHighScoreArray"))
        {
            for (int i = 0; i <= numOfLevels; i++)
            {
                levelHighScoreArray[i] = 0;
                levelStarsArray[i] = 0;
            }
        }
        else
        {
            string levelScores = PlayerPrefs.GetString("LevelHighScoreArray");
            // The values are space-separated ints, as SavePrefs writes them. Values beyond
            // numOfLevels are ignored and missing ones stay 0, so a change in the level count
            // between saves still loads.
            string[] levelScoresArray = levelScores.Split(new char[] { ' ' });

            string levelStars = PlayerPrefs.GetString("LevelStarsArray");
            string[] levelStarssArray = levelStars.Split(new char[] { ' ' });

            for (int i = 0; i <= numOfLevels && i < levelScoresArray.Length; i++)
            {
                levelHighScoreArray[i] = System.Convert.ToInt32(levelScoresArray[i]);
            }

            for (int i = 0; i <= numOfLevels && i < levelStarssArray.Length; i++)
            {
                levelStarsArray[i] = System.Convert.ToInt32(levelStarssArray[i]);
            }

        }

        playerLevel = PlayerPrefs.GetInt("PlayerLevel", 0);
        playerExp = PlayerPrefs.GetInt("PlayerExp", 0);

        bombs = PlayerPrefs.GetInt("Bombs", 3);
        undos = PlayerPrefs.GetInt("Undos", 3);

    }
    public void SavePrefs()
    {
        PlayerPrefs.SetInt("TotalGift", totalGift);
        PlayerPrefs.SetInt("LastDailyGift", lastDailyGift);
        PlayerPrefs.SetFloat("PlayTime",playTime);
        PlayerPrefs.SetInt("NoAds", noAds? 1 : 0);
        PlayerPrefs.SetInt("FirstTime", firstTime? 1 : 0);
        PlayerPrefs.SetInt("Audio", IsAudioOn ? 1 : 0);
        PlayerPrefs.SetInt("UnlockedLevel", unlockedLevel);
        PlayerPrefs.SetInt("HIGH_SCORE",highScore);
        
        string levelScore = string.Empty;
        string levelStars = string.Empty;

        // Joins slots 0..numOfLevels with single spaces, e.g. numOfLevels 2 with scores 0, 120 and
        // 340 gives "0 120 340", the format ReadPrefs splits.
        for (int i = 0; i <= numOfLevels; i++)
        {
            if (i != 0)
            {
                levelScore += " ";
                levelStars += " ";
            }

            levelScore += levelHighScoreArray[i];
            levelStars += levelStarsArray[i];
        }
        PlayerPrefs.SetString("LevelHighScoreArray",levelScore);
        PlayerPrefs.SetString("LevelStarsArray",levelStars);

        PlayerPrefs.SetInt("PlayerLevel", playerLevel);
        PlayerPrefs.SetInt("PlayerExp", playerExp);

        PlayerPrefs.SetInt("Bombs", bombs);
        PlayerPrefs.SetInt("Undos", undos);
    }
    #endregion

    #region XML
    /// <summary>
    /// Loads from a Resources asset rather than a file path. The name is cut at its first dot, so
    /// "S2048.xml" loads resource "S2048", and the asset's string form is parsed. A null resolver
    /// stops external DTDs or entities from being fetched.
    /// </summary>
    private void LoadXml(XmlDocument xmlDoc, string fileName)
    {
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(Resources.Load(fileName.Split(new char[] { '.' })[0]).ToString());
    }

    #region GameLevels
    /// <summary>
    /// A tile value and how many times it must be counted by CheckTarget before the target is full.
    /// </summary>
    public class LevelTargetClass
    {
        public int value;
        public int num;
    }

    public class LevelPlusClass
    {
        public int value;
        public int num;
    }

    /// <summary>
    /// targetsCount and plusesCount count only entries whose value and num are both positive, while
    /// the lists keep every entry read.
    /// </summary>
    public class LevelSettingsClass
    {
        public int stepsLimit;
        public int targetsCount = 0;
        public int plusesCount = 0;
        public string levelName;
        public string levelDescription;
        public List<LevelTargetClass> levelTargetsList;
        public List<LevelPlusClass> levelPlusesList;
    }

    /// <summary>
    /// Set from NumOfLevels in S2048.xml; levelSettingsArray is indexed by each node's Level
    /// attribute.
    /// </summary>
    public int numOfLevels;
    public LevelSettingsClass[] levelSettingsArray;

    public int unlockedLevel;
    /// <summary>
    /// 0 means no level is chosen, and LevelSettingsContainer then disables itself.
    /// </summary>
    public int gotoLevel = 0;

    public int[] levelHighScoreArray;
    public int[] levelStarsArray;

    public int highScore;

    /// <summary>
    /// Filled from PlayerLevels.xml; the exp array has one slot fewer than the names.
    /// </summary>
    public string[] playerLevelNameArray;
    public int[] playerLevelExpArray;

    public int playerLevel = 0;
    public int playerExp = 0;
    public int[] playerLevelValue;

    public int bombs = 0;
    public int undos = 0;

    public bool noAds = false;
    public bool firstTime = false;
    public bool toShowBigAd = false;
    public bool toShowSmallAd = false;

    public Dictionary<int, string> valueToName;

    public int lastDailyGift = -1;

    /// <summary>
    /// Read and written by IOSAd to space out big ads. It is not saved, so it starts at 0 on each
    /// run.
    /// </summary>
    public float lastAdTime;
    public float playTime;

    public bool awardDailyGift = false;
    public int totalGift = 0;

    /// <summary>
    /// Cleared by the purchase callbacks here; this class never sets it to true.
    /// </summary>
    public bool isPurchasing = false;
    public List<string> restoredThings;
    public bool isRestoreCompleted = false;
    public bool isRestoreSuccess = false;

    //Sound
    private bool isAudioOn;
    /// <summary>
    /// The setter applies the volume and writes the pref immediately, without waiting for
    /// SavePrefs.
    /// </summary>
    public bool IsAudioOn
    {
        get { return isAudioOn; }
        set 
        { 
            isAudioOn = value;
            AudioListener.volume = isAudioOn ? 1:0;
            PlayerPrefs.SetInt("Audio", isAudioOn ? 1 : 0);
        }
    }
    #endregion

    private string xmlPath;
    /// <summary>
    /// Each Level node is stored at the index given by its Level attribute, so numbers must lie in
    /// 0..NumOfLevels. Up to three TargetN/NumOfTargetN pairs are read. A pair with a zero value is
    /// kept in the list but left out of targetsCount, which is what CheckTarget compares
    /// completions against.
    /// </summary>
    void ReadXML()
    {

        XmlDocument xmlDoc = new XmlDocument();
        LoadXml(xmlDoc, "S2048.xml");

        XmlNode node = xmlDoc.SelectSingleNode("S2048/NumOfLevels");
        numOfLevels = System.Convert.ToInt32(node.InnerText);

        levelSettingsArray = new LevelSettingsClass[numOfLevels + 1];

        XmlNodeList levelNodeList = xmlDoc.SelectNodes("S2048/Level");
        foreach (XmlNode n in levelNodeList)
        {
            int level = System.Convert.ToInt32(n.Attributes["Level"].Value);
            levelSettingsArray[level] = new LevelSettingsClass();
            levelSettingsArray[level].stepsLimit = System.Convert.ToInt32(n.SelectSingleNode("StepsLimit").InnerText);
            levelSettingsArray[level].levelTargetsList = new List<LevelTargetClass>();
            levelSettingsArray[level].targetsCount = 0;
            for (int i = 1; i <= 3; i++)
            {
                if (n.SelectSingleNode("Target" + i) != null)
                {
                    LevelTargetClass levelTarget = new LevelTargetClass();
                    levelTarget.value = System.Convert.ToInt32(n.SelectSingleNode("Target" + i).InnerText);
                    levelTarget.num = System.Convert.ToInt32(n.SelectSingleNode("NumOfTarget" + i).InnerText);
                    levelSettingsArray[level].levelTargetsList.Add(levelTarget);

                    if (levelTarget.value > 0 && levelTarget.num > 0)
                    {
                        levelSettingsArray[level].targetsCount++;
                    }
                }

            }

        }

        Debug.Log("numOfLevels" + numOfLevels);
    }

    /// <summary>
    /// Adds the name, description and up to three PlusN/NumOfPlusN pairs to the settings ReadXML
    /// made. Level numbers beyond the array are skipped. A level missing from S2048.xml gets a new
    /// settings object whose target list stays null.
    /// </summary>
    void ReadLevelDescXML()
    {
        XmlDocument xmlDoc = new XmlDocument();
        LoadXml(xmlDoc, "LevelDescriptions.xml");

        XmlNodeList nodeList = xmlDoc.SelectNodes("LevelDescriptions/Level");

        foreach (XmlNode n in nodeList)
        {
            int levelNum = System.Convert.ToInt32(n.Attributes["Level"].Value);
            if (levelSettingsArray.Length > levelNum)
            {
                if (levelSettingsArray[levelNum] == null)
                {
                    levelSettingsArray[levelNum] = new LevelSettingsClass();
                }
                levelSettingsArray[levelNum].levelName = n.SelectSingleNode("Name").InnerText;
                levelSettingsArray[levelNum].levelDescription = n.SelectSingleNode("Desc").InnerText;
                levelSettingsArray[levelNum].levelPlusesList = new List<LevelPlusClass>();
                for (int i = 1; i <= 3; i++)
                {
                    if (n.SelectSingleNode("Plus" + i) != null)
                    {
                        LevelPlusClass levelPlus = new LevelPlusClass();
                        levelPlus.value = System.Convert.ToInt32(n.SelectSingleNode("Plus" + i).InnerText);
                        levelPlus.num = System.Convert.ToInt32(n.SelectSingleNode("NumOfPlus" + i).InnerText);
                        levelSettingsArray[levelNum].levelPlusesList.Add(levelPlus);

                        if (levelPlus.value > 0 && levelPlus.num > 0)
                        {
                            levelSettingsArray[levelNum].plusesCount++;
                        }
                    }

                }
            }
        }

    }

    /// <summary>
    /// For N Level nodes, names and values get N slots and exp thresholds get N-1, since the top
    /// rank has no next rank. playerLevelValue[i] is i*3, e.g. three nodes give 0, 3 and 6, and
    /// valueToName maps each value to its rank name.
    /// </summary>
    void ReadPlayerLevelXML()
    {
        XmlDocument xmlDoc = new XmlDocument();
        LoadXml(xmlDoc, "PlayerLevels.xml");

        XmlNodeList nodeList = xmlDoc.SelectNodes("PlayerLevels/Level");

        valueToName = new Dictionary<int, string>();

        playerLevelNameArray = new string[nodeList.Count];
        playerLevelExpArray = new int[nodeList.Count - 1];   //last player will not have exp to gain
        playerLevelValue = new int[nodeList.Count];

        for (int i = 0; i < playerLevelValue.Length; ++i)
        {
            playerLevelValue[i] = i * 3;           //every player get 3 stars
        }

        int j = 0;
        foreach (XmlNode n in nodeList)
        {
            int levelNum = System.Convert.ToInt32(n.Attributes["Level"].Value);
            if (playerLevelNameArray.Length > levelNum)
            {
                // The number in the name counts accepted nodes in document order, not the Level
                // attribute.
                playerLevelNameArray[levelNum] = "PlayerLv" + j;
                Debug.Log(playerLevelNameArray[levelNum]);
                valueToName[playerLevelValue[levelNum]] = playerLevelNameArray[levelNum];
                j++;
            }
            if (playerLevelExpArray.Length > levelNum)
            {
                playerLevelExpArray[levelNum] = System.Convert.ToInt32(n.SelectSingleNode("Exp").InnerText);
            }
        }
    }
    #endregion

    #region Player Level

    /// <summary>
    /// Adds exp, then levels up repeatedly while the total covers the current rank's threshold,
    /// carrying the remainder over. Example with thresholds 10 and 20, at level 0 with 0 exp:
    /// GainExp(35) gives 25 exp at level 1, then 5 exp at level 2, where the loop stops because no
    /// threshold remains. At the top rank the exp is not added at all. Returns whether at least one
    /// level was gained.
    /// </summary>
    public bool GainExp(int exp)
    {
        bool isLvUp = false;
        while (true)
        {
            if (playerLevelExpArray.Length <= playerLevel) break;

            playerExp += exp;
            exp = 0;

            if (playerExp >= playerLevelExpArray[playerLevel])
            {
                playerExp -= playerLevelExpArray[playerLevel];
                playerLevel += 1;
                isLvUp = true;
            }
            else
            {
                break;
            }
        }

        return isLvUp;
    }
    #endregion
}
