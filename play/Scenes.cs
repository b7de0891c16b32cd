/*
 * Builds the "menu" and "main" scenes that Play registers, by creating GameObjects, adding the
 * game's components and filling their fields. Main sets up the cameras, an NGUI root, the board
 * container and its background, and a GameController that gets its labels, buttons, panels,
 * sounds, tutorials, store and ads. Menu makes the level list, the menu controller and its side
 * panels. Helpers do the repeated work: Go and Add create objects, Label and Button create NGUI
 * widgets with click delegates, Show places a ShowSomething ahead of a button's other delegates,
 * and Tile and the level button pass their objects through EngineHost.Prefab.
 */
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// The two scenes, "menu" and "main", built in code from the game's scripts as Unity's scene files
/// would hold them. Objects are named after the field that holds them; prefabs are not in the scene.
/// Every sprite is a blank placeholder.
/// </summary>
public static class Scenes
{
    public static void Main()
    {
        var sprites = Sprites();
        var mainCamera = Add<Camera>("mainCamera");
        // The MainCamera tag is what lets Camera.main find this camera, which Play.Run's drag uses
        // to turn a cell's world position into a screen point.
        mainCamera.gameObject.tag = "MainCamera";
        mainCamera.orthographicSize = 4;
        // The camera sits 10 units back from z 0 and looks at the board from in front.
        mainCamera.transform.localPosition = new Vector3(0, 0, -10);
        var viewport = Go("viewportCamera");
        viewport.AddComponent<Camera>();
        // The two corners are 4 units apart both across and down, and fullSize is given the same
        // 4.
        var uiViewport = viewport.AddComponent<UIViewport>();
        uiViewport.topLeft = Go("topLeft").transform;
        uiViewport.topLeft.localPosition = new Vector3(-2, 2, 0);
        uiViewport.bottomRight = Go("bottomRight").transform;
        uiViewport.bottomRight.localPosition = new Vector3(2, -2, 0);
        uiViewport.fullSize = 4;

        // The NGUI camera comes back through the out parameter because the GameController holds it
        // alongside the root.
        var root = UIRoot(out Camera nguiCamera);
        var ui = root.gameObject;
        var container = Go("container");
        // CreateSquareBg's children are the background cells that Play.Cell searches for drag
        // targets; its squareNull prefab comes from Tile like the real tiles.
        var squareBg = Add<CreateSquareBg>("squareBg");
        squareBg.squareNullPrefab = Tile("squareNull", sprites);

        var game = Add<GameController>("gameController");
        game.container = container;
        game.square = Tile("square", sprites);
        game.bombPrefab = Tile("bomb", sprites);
        game.spriteDefine = sprites;
        game.nguiCamera = nguiCamera;
        game.uiRoot = root;
        game.numOfBombLevels = 1;
        // Captions have fixed text and no field holds them; they only show in Play.Screen as lines
        // such as "scoreCaption: Score".
        Label("scoreCaption", ui, "Score");
        game.scoreLabel = Label("scoreLabel", ui, "0");
        Label("highScoreCaption", ui, "HighScore");
        game.highScoreLabel = Label("highScoreLabel", ui);
        // warningLabel sits under the inactive warning object, so it stays inactive until warning
        // is shown.
        game.warning = Go("warning", ui, false);
        game.warningLabel = Label("warningLabel", game.warning);
        game.redBombLabel = Label("redBombLabel", ui);
        // The four line objects are children of the board container and start inactive.
        game.BombLineX = Go("BombLineX", container, false);
        game.BombLineY = Go("BombLineY", container, false);
        game.PlusLineX = Go("PlusLineX", container, false);
        game.PlusLineY = Go("PlusLineY", container, false);

        var bombButton = Go("bombButton", ui);
        // The collider makes bombButton pass Play.Pressable, which "drag bombButton x y" needs
        // before it sends any message.
        bombButton.AddComponent<BoxCollider>();
        bombButton.AddComponent<BombDrag>().gameController = game;
        game.bombButton = bombButton;
        game.bombLabel = Label("bombLabel", bombButton);
        var bombCursor = Add<BombCursor>("bombCursor", ui);
        bombCursor.gameObject.AddComponent<UISprite>().enabled = false;
        game.bombCursor = bombCursor.gameObject;
        // NGUI's UIEventTrigger turns OnPress(true) into onPress and OnPress(false) into
        // onRelease, so a drag from Play.Run calls Follow on the cursor and then Leave.
        var trigger = bombButton.AddComponent<UIEventTrigger>();
        trigger.onPress.Add(new EventDelegate(bombCursor, "Follow"));
        trigger.onRelease.Add(new EventDelegate(bombCursor, "Leave"));

        game.plusCursor = Go("plusCursor", ui, false);
        game.plusLabel = Label("plusLabel", game.plusCursor);
        game.plusValueLabel = Label("plusValueLabel", game.plusCursor);
        game.plusTable = Add<UITable>("plusTable", ui);
        // plusButton is a prefab and is not in the scene; its TweenColor starts disabled, so
        // Play.Busy does not wait on it, and its collider lets Pressable accept it.
        game.plusButton = EngineHost.Prefab(Go("plusButton"));
        game.plusButton.AddComponent<PlusDrag>().spriteDefine = sprites;
        game.plusButton.AddComponent<UI2DSprite>();
        var plusTween = game.plusButton.AddComponent<TweenColor>();
        plusTween.to = new Color(1, 1, 0.5f);
        plusTween.enabled = false;
        game.plusButton.AddComponent<BoxCollider>();
        game.faceSprite = Add<UI2DSprite>("faceSprite", ui).gameObject;

        var levelSettings = Add<LevelSettingsContainer>("levelSettingsContainer", ui);
        levelSettings.spriteDefine = sprites;
        Label("stepsCaption", levelSettings.gameObject, "Steps");
        levelSettings.stepsLimitLabel = Label("stepsLimitLabel", levelSettings.gameObject);
        // The three target slots are filled by one loop, with the number starting at 1 in the
        // names (targetSprite1 to targetSprite3); each sprite starts inactive and carries its two
        // labels.
        levelSettings.targetLabelsArray = new UILabel[3];
        levelSettings.numOfTargetLabelsArray = new UILabel[3];
        levelSettings.targetSpriteArray = new UI2DSprite[3];
        for (int i = 0; i < 3; i++)
        {
            var target = Add<UI2DSprite>("targetSprite" + (i + 1), levelSettings.gameObject, false);
            levelSettings.targetSpriteArray[i] = target;
            levelSettings.targetLabelsArray[i] = Label("targetLabel" + (i + 1), target.gameObject);
            levelSettings.numOfTargetLabelsArray[i] = Label("numOfTargetLabel" + (i + 1), target.gameObject);
        }
        game.levelSettingsContainer = levelSettings.gameObject;
        game.winLabel = Label("winLabel", ui).gameObject;
        game.winLabel.SetActive(false);
        // EventDelegate calls GameController methods by name, so every button here depends on
        // those method names existing.
        game.nextLevelButton = Button("nextLevelButton", ui, new EventDelegate(game, "NextLevel"));
        game.nextLevelButton.SetActive(false);

        game.audioMove = Add<AudioSource>("audioMove");
        game.audioMerge = Add<AudioSource>("audioMerge");
        game.audioBomb = Add<AudioSource>("audioBomb");
        game.audioUndo = Add<AudioSource>("audioUndo");
        game.audioTarget = Add<AudioSource>("audioTarget");
        game.audioMergeArray = new[] { Add<AudioSource>("audioMerge1"), Add<AudioSource>("audioMerge2"), Add<AudioSource>("audioMerge3") };

        game.reverseButton = Button("reverseButton", ui, new EventDelegate(game, "Reverse"));
        game.reverseStepLabel = Label("reverseStepLabel", game.reverseButton);
        Button("newGameButton", ui, new EventDelegate(game, "NewGame"));
        Button("menuButton", ui, new EventDelegate(game, "GotoMenu"));
        Button("levelInfoButton", ui, new EventDelegate(game, "ShowLevel"));
        Button("helpButton", ui, new EventDelegate(game, "DisplayAllTutorialForce"));
        // storeButton gets no delegate here; Show below adds the one that opens the store.
        var storeButton = Button("storeButton", ui);

        game.panelWin = Add<PanelWin>("panelWin", ui, false);
        var panelWin = game.panelWin;
        var winSide = Go("winSide", panelWin.gameObject);
        var loseSide = Go("loseSide", panelWin.gameObject);
        panelWin.winObjects = new[] { winSide };
        panelWin.winObjectsEn = new GameObject[1];
        panelWin.loseObjects = new[] { loseSide };
        panelWin.loseObjectsEn = new GameObject[1];
        panelWin.levelNameLabel = Label("winLevelNameLabel", winSide);
        panelWin.levelNameLabelLose = Label("loseLevelNameLabel", loseSide);
        panelWin.scoreLabel = Label("winScoreLabel", panelWin.gameObject);
        panelWin.stepsLabel = Label("winStepsLabel", panelWin.gameObject);
        panelWin.stars = Stars("winStar", panelWin.gameObject);
        // rewardSprite is made as a label with text, so Play.Screen prints a line whenever it is
        // active and visible.
        panelWin.rewardSprite = Label("rewardSprite", panelWin.gameObject, "Reward").gameObject;
        // nextButton and goFreeButton both call NextLevel.
        panelWin.nextButton = Button("nextButton", winSide, new EventDelegate(game, "NextLevel"));
        panelWin.goFreeButton = Button("goFreeButton", winSide, new EventDelegate(game, "NextLevel"));
        Button("loseNewGameButton", loseSide, new EventDelegate(game, "NewGame"));
        Button("loseMenuButton", loseSide, new EventDelegate(game, "GotoMenu"));
        // Once active, panelWin is an open panel for Play.Pressable, which then rejects every
        // button outside it.
        panelWin.gameObject.AddComponent<PanelBackground>();
        // panelEnd is also a PanelWin, but only its level name, score, experience and level-up
        // fields are set.
        game.panelEnd = Add<PanelWin>("panelEnd", ui, false);
        game.panelEnd.gameObject.AddComponent<PanelBackground>();
        Button("endNewGameButton", game.panelEnd.gameObject, new EventDelegate(game, "NewGame"));
        Button("endMenuButton", game.panelEnd.gameObject, new EventDelegate(game, "GotoMenu"));
        game.panelEnd.levelNameLabel = Label("endLevelNameLabel", game.panelEnd.gameObject);
        game.panelEnd.scoreLabel = Label("endScoreLabel", game.panelEnd.gameObject);
        game.panelEnd.gainExpLabel = Label("endGainExpLabel", game.panelEnd.gameObject);
        game.panelEnd.levelUpSprite = Label("levelUpSprite", game.panelEnd.gameObject, "LevelUp").gameObject;

        game.taskDesc = TaskDesc(ui, null).gameObject;

        // The store is built before storeButton and askBuy are wired, because Show needs the panel
        // object to open.
        var store = Store(ui, game);
        // storeButton's click runs ShowGameObject first, because Show inserts it at index 0, and
        // then Disable, which is added at the end on a later line.
        Show(storeButton, store, null);
        game.loseCount = Add<LoseCount>("loseCount", ui, false);
        var loseCount = game.loseCount;
        loseCount.gameController = game;
        var countSprite = Add<UI2DSprite>("countSprite", loseCount.gameObject);
        loseCount.countSprite = countSprite.gameObject;
        loseCount.label = Label("loseCountLabel", countSprite.gameObject);
        loseCount.tweenScale = countSprite.gameObject.AddComponent<TweenScale>();
        loseCount.tweenScale.from = new Vector3(1.5f, 1.5f, 1);
        // Both tweens start disabled, so Busy does not hold Settle on them until the game enables
        // them.
        loseCount.tweenScale.enabled = false;
        loseCount.tweenAlpha = countSprite.gameObject.AddComponent<TweenAlpha>();
        loseCount.tweenAlpha.enabled = false;
        loseCount.askBuy = Button("askBuy", loseCount.gameObject, new EventDelegate(loseCount, "Disable"));
        // askBuy gets Disable when it is created, and Show then inserts ShowGameObject ahead of
        // it, so a click opens the store and then disables the lose count.
        Show(loseCount.askBuy, store, null);
        storeButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(loseCount, "Disable"));
        loseCount.endButton = Button("endButton", loseCount.gameObject, new EventDelegate(loseCount, "EndGame"));

        game.tutorialManager = Add<TutorialManager>("tutorialManager", ui);
        var tutorials = game.tutorialManager;
        // tutorialIds and tutorials line up by index: "undo", "bomb" and "plus" give undoTutorial,
        // bombTutorial and plusTutorial.
        tutorials.tutorialIds = new[] { "undo", "bomb", "plus" };
        tutorials.tutorials = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            string id = tutorials.tutorialIds[i];
            var tutorial = Button(id + "Tutorial", tutorials.gameObject);
            tutorial.SetActive(false);
            // The label text capitalizes the id, so "bomb" gives "TutorialBomb".
            Label(id + "TutorialLabel", tutorial, "Tutorial" + char.ToUpper(id[0]) + id.Substring(1));
            // Each tutorial hides itself first, because Show inserts at index 0, and
            // DisplayNextTutorial runs after that.
            Show(tutorial, null, tutorial);
            tutorial.GetComponent<UIButton>().onClick.Add(new EventDelegate(tutorials, "DisplayNextTutorial"));
            tutorials.tutorials[i] = tutorial;
        }
        Ads(ui);
    }

    public static void Menu()
    {
        var sprites = Sprites();
        // The menu discards the NGUI camera; it has no tagged main camera, so Camera.main finds
        // none here.
        var ui = UIRoot(out _).gameObject;
        var levelButtons = Add<LevelButtons>("levelButtons", ui);
        var scrollView = Add<UIScrollView>("levelButtonsScrollView", levelButtons.gameObject);
        // The scroll view's UIPanel is 150 high.
        scrollView.gameObject.AddComponent<UIPanel>().height = 150;
        var table = Add<UITable>("levelButtonsTable", scrollView.gameObject);
        // The free-play button has no stars, so Play.Screen prints no star mark for it; level 0 is
        // its level.
        LevelButton("freePlayButton", levelButtons.gameObject, false).level = 0;
        // The menu's task panel gets levelButtons as goBack, while Main passes null.
        levelButtons.taskDesc = TaskDesc(ui, levelButtons.gameObject);

        var menu = Add<MenuUIController>("menuUIController", ui);
        menu.levelButtonsTable = table;
        menu.levelButtonsScrollView = scrollView;
        // The level button template is created with no parent and kept as a prefab, not as part of
        // the scene.
        menu.levelButtonPrefab = EngineHost.Prefab(LevelButton("levelButton", null).gameObject);
        menu.firstTimeObject = Add<PanelFirstTime>("firstTimeObject", ui).gameObject;
        menu.firstTimeObject.AddComponent<PanelBackground>();
        Label("welcomeLabel", menu.firstTimeObject, "Welcome");
        // Closing the welcome panel hides it through Show, and the button has no other delegate.
        Show(Button("firstTimeCloseButton", menu.firstTimeObject), null, menu.firstTimeObject);

        var topBar = Add<MenuTopBar>("menuTopBar", ui);
        topBar.spriteDefine = sprites;
        topBar.playerLevelNameLabel = Label("playerLevelNameLabel", topBar.gameObject);
        topBar.expBar = Add<UIProgressBar>("expBar", topBar.gameObject);
        topBar.expLabel = Label("expLabel", topBar.gameObject);
        topBar.faceSprite = Add<UI2DSprite>("faceSprite", topBar.gameObject);

        var audioButton = Button("audioButton", ui);
        var buttonAudio = audioButton.AddComponent<ButtonAudio>();
        buttonAudio.audioLabel = Label("audioLabel", audioButton);
        audioButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(buttonAudio, "SetAudio"));
        var languages = Add<ButtonLanguages>("languageButton", ui);
        languages.label = Label("languageLabel", languages.gameObject);
        languages.popupList = Add<UIPopupList>("languagePopup", languages.gameObject);
        // The collider lets Pressable accept the popup, which Play.Run's "select" requires before
        // it changes the value.
        languages.popupList.gameObject.AddComponent<BoxCollider>();
        languages.popupList.items.AddRange(new[] { "English", "简体中文", "繁體中文" });
        // SetLanguage runs through onChange, which Play.Run executes after it sets the value and
        // UIPopupList.current.
        languages.popupList.onChange.Add(new EventDelegate(languages, "SetLanguage"));
        var highScoreButton = Button("highScoreButton", ui);
        highScoreButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(highScoreButton.AddComponent<ButtonHighScore>(), "ShowHighScore"));
        Label("highScoreLabel", ui).gameObject.AddComponent<SetToHighScore>();

        var daily = Add<PanelDaily>("panelDaily", ui);
        // panelDaily itself stays active while its bg child, which carries the PanelBackground,
        // starts hidden; only bg's activity makes it the open panel.
        daily.bg = Go("bg", daily.gameObject, false);
        daily.bg.AddComponent<PanelBackground>();
        Label("dailyGiftCaption", daily.bg, "DailyGift");
        daily.bombGift = Go("bombGift", daily.bg);
        daily.labelBombAmount = Label("labelBombAmount", daily.bombGift);
        daily.undoGift = Go("undoGift", daily.bg);
        daily.labelUndoAmount = Label("labelUndoAmount", daily.undoGift);
        // The close button only hides bg.
        Show(Button("dailyCloseButton", daily.bg), null, daily.bg);
        // These controllers and SaveGame sit at the scene root, outside the UI root.
        Add<RateUsController>("rateUsController");
        Add<ADController>("adController");
        Ads(ui);
        Add<SaveGame>("saveGame");
    }

    static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // The parent is set before the active state, so an active child of an inactive parent is
        // still inactive in the hierarchy.
        if (parent != null) go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new()
    {
        return Go(name, parent, active).AddComponent<T>();
    }

    static UILabel Label(string name, GameObject parent, string text = "")
    {
        // A label with no text is left out of Play.Screen until the game gives it some.
        var label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    static GameObject Button(string name, GameObject parent, params EventDelegate[] onClick)
    {
        var go = Go(name, parent);
        // Both the BoxCollider and an enabled UIButton are needed for Play.Pressable; the click
        // delegates run in the order they are given.
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIButton>().onClick.AddRange(onClick);
        return go;
    }

    /// <summary>The button shows one object and hides another when clicked.</summary>
    static void Show(GameObject button, GameObject show, GameObject hide)
    {
        var showSomething = button.AddComponent<ShowSomething>();
        showSomething.objectToShow = show;
        showSomething.objectToHide = hide;
        // Inserting at index 0 puts ShowGameObject ahead of any delegates already on the button,
        // and ahead of those added later at the end.
        button.GetComponent<UIButton>().onClick.Insert(0, new EventDelegate(showSomething, "ShowGameObject"));
    }

    static UI2DSprite[] Stars(string name, GameObject parent)
    {
        // name + 1 concatenates, giving "winStar1", "winStar2" and "winStar3".
        return new[] { Add<UI2DSprite>(name + 1, parent), Add<UI2DSprite>(name + 2, parent), Add<UI2DSprite>(name + 3, parent) };
    }

    /// <summary>Tile art for every value a 4x4 board reaches; tool art at 0, 3, 6, ...</summary>
    static SpriteDefine Sprites()
    {
        // There are 18 entries with values 0 to 17; tool sprites go on the 6 values divisible by 3
        // (0 to 15) and the rest get null.
        var sprites = new SpriteDefine { spriteInfoArray = new SpriteDefine.SpriteInfo[18] };
        for (int i = 0; i < sprites.spriteInfoArray.Length; i++)
        {
            sprites.spriteInfoArray[i] = new SpriteDefine.SpriteInfo
            {
                value = i,
                sprite = new Sprite { name = "tile" + i },
                bgSprite = new Sprite { name = "tileBg" + i },
                toolSprite = i % 3 == 0 ? new Sprite { name = "tool" + i } : null,
            };
        }
        return sprites;
    }

    /// <summary>A tile prefab: its "Explode" and "Disappear" clips end in DestroyAfterExplode.</summary>
    static GameObject Tile(string name, SpriteDefine sprites)
    {
        // The tile is a prefab; each Square is set for a 4x4 container with size 1 and speed 20,
        // and the game positions the instances itself.
        var tile = EngineHost.Prefab(Go(name));
        var square = tile.AddComponent<Square>();
        square.size = 1;
        square.containerSize = 4;
        square.speed = 20;
        square.spriteDefine = sprites;
        tile.AddComponent<SpriteRenderer>();
        var animator = tile.AddComponent<Animator>();
        // The event times are 0.5 for Explode and 0.2 for Disappear; Play.Busy waits while an
        // Animator has such an event pending, so Settle runs until it fires.
        animator.clipEvents["Explode"] = new KeyValuePair<float, string>(0.5f, "DestroyAfterExplode");
        animator.clipEvents["Disappear"] = new KeyValuePair<float, string>(0.2f, "DestroyAfterExplode");
        square.bgSprite = Add<SpriteRenderer>("bgSprite", tile);
        return tile;
    }

    static UIRoot UIRoot(out Camera nguiCamera)
    {
        var root = Add<UIRoot>("uiRoot");
        // Scaling by 2 / manualHeight makes the root's full height span 2 world units, which the
        // NGUI camera's orthographicSize of 1 sees top to bottom; a manualHeight of 720 gives a
        // scale of 2/720.
        root.transform.localScale = Vector3.one * (2f / root.manualHeight);
        root.gameObject.AddComponent<XRoot>();
        nguiCamera = Add<Camera>("nguiCamera", root.gameObject);
        nguiCamera.orthographicSize = 1;
        nguiCamera.gameObject.AddComponent<UICamera>();
        // This static is overwritten by each UIRoot call, so the root built last in a scene
        // decides it; each scene builds one.
        UICamera.mainCamera = nguiCamera;
        return root;
    }

    static TaskDesc TaskDesc(GameObject ui, GameObject goBack)
    {
        var task = Add<TaskDesc>("taskDesc", ui, false);
        task.gameObject.AddComponent<PanelBackground>();
        // "main" is the name Play.Start registers for the game scene.
        task.levelScene = "main";
        task.goBack = goBack;
        task.titleLabel = Label("titleLabel", task.gameObject);
        task.descriptionLabel = Label("descriptionLabel", task.gameObject);
        task.targetsLabel = Label("targetsLabel", task.gameObject);
        task.highScoreLabel = Label("taskHighScoreLabel", task.gameObject);
        task.starsTable = Go("starsTable", task.gameObject);
        task.stars = Stars("taskStar", task.starsTable);
        task.startButton = Button("startButton", task.gameObject, new EventDelegate(task, "GoLevel"));
        task.closeButton = Button("closeButton", task.gameObject, new EventDelegate(task, "Close"));
        return task;
    }

    static LevelButton LevelButton(string name, GameObject parent, bool hasStars = true)
    {
        var button = Button(name, parent);
        var levelButton = button.AddComponent<LevelButton>();
        button.GetComponent<UIButton>().onClick.Add(new EventDelegate(levelButton, "GoLevel"));
        button.AddComponent<UI2DSprite>();
        levelButton.LevelLabel = Label("levelLabel", button);
        // A button without stars gets an empty array, which Play.Screen skips.
        levelButton.stars = hasStars ? Stars("star", button) : new UI2DSprite[0];
        // playingSprite starts inactive; while it is active, Play.Screen adds a "playing" mark.
        levelButton.playingSprite = Go("playingSprite", button, false);
        return levelButton;
    }

    static GameObject Store(GameObject ui, GameController game)
    {
        var store = Add<PanelStore>("storePanel", ui, false);
        var panel = store.gameObject;
        panel.AddComponent<PanelBackground>();
        store.gameController = game;
        store.productsTable = Add<UITable>("productsTable", panel);
        var listing = AndroidInAppPurchaseManager.listing;
        // Each listing row makes one product item, named after its id: "bomb_1" gives a bomb_1Item
        // holding labels and a "bomb_1" button, so "click bomb_1" buys through BuyProduct.
        for (int i = 0; i < listing.GetLength(0); i++)
        {
            string id = listing[i, 0];
            var item = Add<ProductItem>(id + "Item", store.productsTable.gameObject);
            item.productId = id;
            item.descLabel = Label(id + "Desc", item.gameObject);
            item.priceLabel = Label(id + "Price", item.gameObject);
            var button = Button(id, item.gameObject, new EventDelegate(item, "BuyProduct"));
            button.AddComponent<UI2DSprite>();
            item.button = button.GetComponent<UIButton>();
        }
        store.spriteBlack = Add<UI2DSprite>("spriteBlack", panel);
        store.labelError = Label("labelError", panel, "StoreError").gameObject;
        store.storeThings = Go("storeThings", panel);
        Label("storeBombLabel", store.storeThings).gameObject.AddComponent<BombLabel>();
        Label("storeUndoLabel", store.storeThings).gameObject.AddComponent<UndoLabel>();
        store.panelRestored = Go("panelRestored", panel, false);
        store.panelRestored.AddComponent<PanelBackground>();
        store.labelRestored = Label("labelRestored", store.panelRestored);
        Show(Button("restoredCloseButton", store.panelRestored), null, store.panelRestored);
        Button("restoreButton", panel, new EventDelegate(store, "RestorePurchase"));
        var clearButton = Button("clearButton", panel);
        clearButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(clearButton.AddComponent<ClearButton>(), "ClearBombs"));
        // The close button hides the store first and then calls CheckLoseFromStore, because Show
        // inserts ahead of the delegate passed here.
        var close = Button("storeCloseButton", panel, new EventDelegate(game, "CheckLoseFromStore"));
        Show(close, null, panel);
        return panel;
    }

    static void Ads(GameObject ui)
    {
        var ad = Add<IOSAd>("iOSAd", ui);
        ad.bigAd = Ad("bigAd", ad.gameObject);
        ad.smallAd = Ad("smallAd", ad.gameObject);
        ad.iOSAdbuddiz = Ad("iOSAdbuddiz", ad.gameObject);
        ad.androidBigAd = Ad("androidBigAd", ad.gameObject);
        ad.androidSmallAd = Ad("androidSmallAd", ad.gameObject);
        // Only androidSmallAd gets a banner component; all five ad objects start inactive with an
        // "Ad" label.
        var banner = ad.androidSmallAd.AddComponent<iOSAdmobBanner>();
        banner.adId = "banner-ad-unit";
        banner.adPosition = AdPosition.Bottom;
    }

    static GameObject Ad(string name, GameObject parent)
    {
        var ad = Go(name, parent, false);
        Label(name + "Label", ad, "Ad");
        return ad;
    }
}

/// <summary>A panel's background: while the panel is open, it catches the clicks meant for what lies under it.</summary>
public class PanelBackground : MonoBehaviour
{
}
