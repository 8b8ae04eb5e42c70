/*
 * Builds whole scenes in code: Obj and its UI wrappers Txt, Img and Btn create named objects under
 * parents, while blank one-pixel sprites, Sprites/Default materials and one-sample clips fill
 * asset slots. BuildCommon makes the camera, an AudioManager, Lean Touch and the full UI through
 * BuildUI; BuildTable then adds the table, spawn points, obstacle spots, obstacles and a Record on
 * the camera, so it must follow BuildCommon. Pen assembles a pen around any pen script. The two
 * physics materials are made once and shared through Surface, and the layer numbers feed the
 * obstacle spawner's mask. EndPanelClips raises the result panels' clip events after one second.
 */
using System.Reflection;
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers that build what a scene file would hold: objects, UI pieces, blank assets, the UI
/// shared by every scene, the camera and managers, the table with its obstacles, and pens.
/// Buttons are named after the UIController method they stand for ("click NAME" in the start).
/// </summary>
public static class SceneKit
{
    /// <summary>
    /// Pen and Obstacle put objects on these layers, and BuildTable combines them into a mask: (1
    /// &lt;&lt; 9) | (1 &lt;&lt; 10) = 512 + 1024 = 1536.
    /// </summary>
    public const int PenLayer = 9, ObstacleLayer = 10;
    /// <summary>
    /// Created on first use by Surface and kept in statics, so every scene's colliders and
    /// AudioManager.hitMaterials hold the same two instances.
    /// </summary>
    static PhysicsMaterial2D penMaterial, obstacleMaterial;

    /// <summary>
    /// SetParent with worldPositionStays false keeps the child's local transform at zero under its
    /// parent; the active flag is applied last, so an object made with active false starts hidden
    /// even under an active parent.
    /// </summary>
    public static GameObject Obj(string name, GameObject parent = null, string tag = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        if (tag != null)
        {
            go.tag = tag;
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Places the new object at a local position with a z rotation in degrees; it is always active
    /// and untagged.
    /// </summary>
    public static GameObject Obj(string name, GameObject parent, float x, float y, float angle = 0)
    {
        GameObject go = Obj(name, parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.transform.localEulerAngles = new Vector3(0, 0, angle);
        return go;
    }

    public static Text Txt(string name, GameObject parent, string text = "", bool active = true)
    {
        Text t = Obj(name, parent, null, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Each image gets its own blank sprite named after its object.
    /// </summary>
    public static Image Img(string name, GameObject parent, bool active = true)
    {
        Image img = Obj(name, parent, null, active).AddComponent<Image>();
        img.sprite = Spr(name);
        return img;
    }

    /// <summary>
    /// The button reuses the image as its target graphic; its object name is what Program's click
    /// looks up.
    /// </summary>
    public static Button Btn(string name, GameObject parent, bool active = true)
    {
        Image img = Img(name, parent, active);
        Button b = img.gameObject.AddComponent<Button>();
        b.image = img;
        return b;
    }

    public static Sprite Spr(string name)
    {
        // A 1 x 1 texture with a centred pivot; the name is all that tells such sprites apart.
        Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    public static Sprite[] Sprs(string name, int count)
    {
        // Names carry the index: Sprs("table", 3) gives table0, table1 and table2.
        Sprite[] arr = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            arr[i] = Spr(name + i);
        }
        return arr;
    }

    public static Material Mat(string name)
    {
        Material m = new Material(Shader.Find("Sprites/Default"));
        m.name = name;
        return m;
    }

    public static SpriteRenderer Look(GameObject go)
    {
        SpriteRenderer r = go.AddComponent<SpriteRenderer>();
        r.sprite = Spr(go.name);
        return r;
    }

    public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
    {
        BoxCollider2D col = go.AddComponent<BoxCollider2D>();
        col.size = new Vector2(w, h);
        col.isTrigger = trigger;
        return col;
    }

    /// <summary>The surfaces AudioManager picks hit sounds by: 0 pen, 1 obstacle (shared by every scene).</summary>
    public static PhysicsMaterial2D Surface(int kind)
    {
        // Both materials are made together on the first call, so neither is ever null afterwards;
        // any kind other than 0 returns the obstacle material.
        if (penMaterial == null)
        {
            penMaterial = new PhysicsMaterial2D("Pen");
            obstacleMaterial = new PhysicsMaterial2D("Obstacle");
        }
        return kind == 0 ? penMaterial : obstacleMaterial;
    }

    public static Rigidbody2D Body(GameObject go, float mass, float drag, float angularDrag)
    {
        Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
        rb.mass = mass;
        rb.drag = drag;
        rb.angularDrag = angularDrag;
        return rb;
    }

    /// <summary>A child trigger that drops its parent out of play when it leaves the "Table".</summary>
    public static void ExitTrigger(GameObject parent, string tag)
    {
        // A 0.2 x 0.2 trigger at the parent's centre; the tag, "TableExitPen" or "TableExitObs",
        // tells pen exits from obstacle exits.
        GameObject go = Obj("TableExit", parent, tag);
        Box(go, 0.2f, 0.2f, true);
        go.AddComponent<TableExit>();
    }

    public static GameObject Prefab(GameObject go)
    {
        // The same object is returned, so calls can chain as LinePrefab does.
        EngineHost.MakePrefab(go);
        return go;
    }

    /// <summary>The line an input manager draws while a finger drags.</summary>
    public static LineRenderer LinePrefab()
    {
        return Prefab(Obj("Line")).AddComponent<LineRenderer>();
    }

    /// <summary>
    /// Every panel, text, image, button and sprite UIController touches in any scene. Panels
    /// that the game opens start hidden; UIController.Start picks the menu or in-game set.
    /// </summary>
    public static UIController BuildUI()
    {
        // Fills UIController's fields with the created objects; buttons carry the names of the
        // methods a click should call.
        GameObject root = Obj("UIControl");
        UIController ui = root.AddComponent<UIController>();
        root.AddComponent<EndPanelClips>();
        ui.fpsPref = Txt("FPS", root, "60", false).gameObject;
        ui.soundOn = Spr("soundOn");
        ui.soundOff = Spr("soundOff");
        ui.happy = Spr("daveHappy");
        ui.sad = Spr("daveSad");
        ui.normal = Spr("daveNormal");
        ui.throwing = Spr("daveThrowing");

        // Main menu
        GameObject main = ui.mainMenuPanel = Obj("MainMenuPanel", root);
        GameObject menu = ui.menuPanel = Obj("MenuPanel", main);
        Btn("ShowOpponentNoSelectPanel", menu);
        Btn("ShowPlayerVsPlayerSelectPenPanel", menu);
        Btn("LoadLobbyScene", menu);
        Btn("ShowHelpPanel", menu);
        Btn("ShowAboutPanel", menu);
        ui.menuSoundBtn = Btn("SoundOnOff", menu);
        Btn("ShowXPLeaderBoard", menu);
        Btn("ShowTrophyLeaderBoard", menu);
        // The achievement button is created hidden.
        ui.achievementBtnAndroid = Btn("ShowGPGAchievements", menu, false);
        ui.appShareBtn = Btn("FBShareAppLink", menu);
        GameObject fb = Btn("FBLogin", menu).gameObject;
        ui.fbConnectText = Txt("FBConnectText", fb, "Connect");
        ui.fbProfImage = Img("FBProfImage", fb);

        Btn("HideHelpPanel", ui.helpPanel = Obj("HelpPanel", main, null, false));
        Btn("HideAboutPanel", ui.aboutPanel = Obj("AboutPanel", main, null, false));
        ui.selectTablePanel = Obj("SelectTablePanel", main, null, false);

        ui.opponentSelectPanel = Obj("OpponentSelectPanel", main, null, false);
        GameObject opp = Obj("OpponentBox", ui.opponentSelectPanel);
        // A name may carry an argument after a space: "SetOpponentClick 2" is clicked as
        // SetOpponentClick with argument 2.
        Btn("SetOpponentClick 1", opp);
        Btn("SetOpponentClick 2", opp);
        Btn("SetOpponentClick 3", opp);
        Btn("HideOpponentNoSelectPanel", opp);

        GameObject single = ui.singleSelectPenPanel = Obj("SingleSelectPenPanel", main, null, false);
        // The single-player strip gets Lock images on pens 1 to 7.
        StretchUIContent strip = Strip(single, true);
        // Pen i's button (i = 1..7) is penSelectButtons[i - 1]; its child 0 is the lock.
        ui.penSelectButtons = new Button[7];
        for (int i = 1; i < 8; i++)
        {
            // Strip child i is the image named Pen i, so counting from 1 skips Pen0; each new
            // Button reuses its item's Image as its target graphic.
            GameObject item = strip.transform.GetChild(i).gameObject;
            ui.penSelectButtons[i - 1] = item.AddComponent<Button>();
            ui.penSelectButtons[i - 1].image = item.GetComponent<Image>();
        }
        ui.playBtnText = Txt("PlayText", Btn("LoadSinglePlayer", single).gameObject, "Play");
        Btn("HideSingleSelectPenPanel", single);

        GameObject pvp = ui.playerVsPlayerSelectPenPanel = Obj("PlayerVsPlayerSelectPenPanel", main, null, false);
        GameObject mover = Obj("PvPMover", pvp);
        ui.playerVsPlayerSelTitleText = Txt("PvPTitle", mover, "PLAYER 1");
        // The player-versus-player strip has no locks, and its object serves as the pen selection
        // panel.
        ui.penSelPanel = Strip(mover, false).gameObject;
        Btn("PlayerVSPlayerNextClick", mover);
        Btn("HidePlayerVsPlayerSelectPenPanel", mover);

        GameObject coin = ui.coinPanel = Obj("CoinPanel", main, null, false);
        ui.penUnlockPanel = Obj("PenUnlockPanel", coin);
        ui.penUnlockText = Txt("PenUnlockPrice", ui.penUnlockPanel);
        Btn("ShowRewardVideoPanel", ui.penUnlockPanel);
        Btn("HideCoinPanel", ui.penUnlockPanel);
        ui.coinEarnPanel = Obj("CoinEarnPanel", coin, null, false);
        Txt("CoinEarnText", ui.coinEarnPanel, "Not enough coins. Watch a video for 100 coins?");
        Btn("EarnCoin", ui.coinEarnPanel);
        Btn("HideRewardVideoPanel", ui.coinEarnPanel);
        Btn("CancelBuy100Coin", ui.coinEarnPanel);
        ui.noVdoPanel = Obj("NoVdoPanel", coin, null, false);
        Txt("NoVdoText", ui.noVdoPanel, "No video available");
        Btn("HideNoVdoPanel", ui.noVdoPanel);

        // Stats: children 0 and 2 are forced on by ShowMainMenuStatsPanel
        GameObject stats = ui.statsPanel = Obj("StatsPanel", root);
        ui.coinText = Txt("Coins", stats, "0");
        ui.trophyText = Txt("Trophies", stats, "0");
        GameObject xp = Obj("XP", stats);
        ui.xpBar = Img("XPBar", xp);
        ui.xpText = Txt("XPText", xp, "0/50");
        ui.levelText = Txt("Level", xp, "1");

        // In game
        GameObject game = ui.inGamePanel = Obj("InGamePanel", root, null, false);
        ui.pauseBtnGO = Btn("Pause", game).gameObject;
        ui.inGameSoundBtn = Btn("SoundOnOff", game);
        // The timer image sits under a TurnTimer that starts hidden, with a "20" text child.
        ui.timerImage = Img("TimerImage", Obj("TurnTimer", game, null, false));
        Txt("TimerText", ui.timerImage.gameObject, "20");
        GameObject pause = ui.pausePanel = Obj("PausePanel", game, null, false);
        Btn("Resume", pause);
        Btn("Restart", pause);
        Btn("BackToMainMenu", pause);

        GameObject opt = ui.optionsPanel = Obj("OptionsPanel", game, null, false);
        Txt("ObstaclesPrompt", opt, "Want obstacles?");
        ui.dave = Img("Dave", opt);
        // Index 0 enables obstacles and index 1 disables them.
        ui.daveYesNoBtn = new Button[] { Btn("EnableObstacles", opt), Btn("DisableObstacles", opt) };

        // Titles are stored lose, win, draw, the same order EndPanelClips uses for the result
        // panels.
        ui.gameEndTitles = new Text[3];
        ui.gameOverPanel = Obj("GameOverPanel", game, null, false);
        ui.gameEndTitles[0] = Txt("LoseTitle", ui.gameOverPanel, "YOU LOSE");
        ui.gameWinPanel = Obj("GameWinPanel", game, null, false);
        ui.gameEndTitles[1] = ui.winPanelTitle = Txt("WinTitle", ui.gameWinPanel, "YOU WIN");
        ui.gameWinText = Txt("WinText", ui.gameWinPanel, "YOU HAVE WON");
        ui.gameDrawPanel = Obj("GameDrawPanel", game, null, false);
        ui.gameEndTitles[2] = Txt("DrawTitle", ui.gameDrawPanel, "DRAW");
        GameObject endBtns = Obj("GameEndButtons", game);
        // End buttons start hidden and EndPanelClips later calls GameEndButtonsActivate; the first
        // two names carry the arguments 0 and 1.
        ui.gameEndButtons = new GameObject[]
        {
            Btn("BackToMainMenuAd 0", endBtns, false).gameObject,
            Btn("RestartAd 1", endBtns, false).gameObject,
            Btn("ShowGIF", endBtns, false).gameObject
        };

        GameObject reward = ui.rewardPanel = Obj("RewardPanel", game, null, false);
        ui.gECoin = Img("RewardCoin", reward);
        ui.gEcoinText = Txt("RewardCoinText", ui.gECoin.gameObject, "0");
        ui.gETrophy = Img("RewardTrophy", reward);
        ui.gEtrophyText = Txt("RewardTrophyText", ui.gETrophy.gameObject, "0");
        ui.gEXP = Img("RewardXP", reward);
        ui.gExpText = Txt("RewardXPText", ui.gEXP.gameObject, "0");
        ui.gExpBar = Img("RewardXPBar", Obj("RewardXPBarBack", reward));
        ui.gElevelText = Txt("RewardLevel", reward, "1");
        ui.celebPanel = Obj("CelebPanel", game, null, false);

        GameObject gif = ui.gifPanel = Obj("GifPanel", root, null, false);
        ui.gifImage = Img("GifImage", gif);
        ui.gifMat = Mat("GifMat");
        Btn("ShareGIF", gif);
        Btn("HideGIF", gif);

        ui.progressPanel = Obj("ProgressPanel", root, null, false);
        ui.progressBar = Img("ProgressBar", ui.progressPanel);
        ui.progressText = Txt("ProgressText", ui.progressPanel);

        ui.notificationPanel = Obj("NotificationPanel", root, null, false);
        ui.notifPanelChild = Obj("NotifBox", ui.notificationPanel);
        ui.notifPanelText = Txt("NotifText", ui.notifPanelChild);
        ui.notifPanelHidePos = new Vector2(0, 400);
        // Yes and No button templates for notifications, built at the root with no parent.
        ui.notifButtonPrefY = NotifButton("Yes");
        ui.notifButtonPrefN = NotifButton("No");
        return ui;
    }

    static Button NotifButton(string name)
    {
        // Tagged "NotifBtn" and registered as a prefab; Program's click matches copies through
        // their "(Clone)" suffix.
        Button b = Btn(name, null);
        b.tag = "NotifBtn";
        Prefab(b.gameObject);
        return b;
    }

    /// <summary>The pen picker strip: one Image per pen with its power and spin bars.</summary>
    static StretchUIContent Strip(GameObject parent, bool locks)
    {
        // Eight items, Pen0 to Pen7, each with a Power and a Spin image whose fills are indexed by
        // pen number; Lock images go on items 1 to 7 only when locks is true.
        GameObject go = Obj("PenStrip", parent);
        StretchUIContent strip = go.AddComponent<StretchUIContent>();
        strip.arrContentPosX = new float[8];
        strip.pwrFills = new Image[8];
        strip.spinFills = new Image[8];
        for (int i = 0; i < 8; i++)
        {
            GameObject item = Img("Pen" + i, go).gameObject;
            if (locks && i > 0)
            {
                Img("Lock", item);
            }
            // Item i's scroll offset is -(contentWidth + paddingX) * i; with a width of 200 and
            // padding of 20, item 3 gets -660.
            strip.arrContentPosX[i] = -(strip.contentWidth + strip.paddingX) * i;
            strip.pwrFills[i] = Img("Power", item);
            strip.spinFills[i] = Img("Spin", item);
        }
        return strip;
    }

    /// <summary>Camera (with its centre child), AudioManager, Lean Touch and the UI.</summary>
    public static void BuildCommon()
    {
        // At z -10 looking toward the origin, orthographic size 5 shows 10 world units of height.
        GameObject cam = Obj("Main Camera", null, "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        Camera camera = cam.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5;
        // The ScreenCenter child is put at the world origin, not offset with the camera.
        Obj("ScreenCenter", cam).transform.position = Vector3.zero;

        AudioManager audio = Obj("AudioManager").AddComponent<AudioManager>();
        // Every public AudioClip field gets a one-sample mono 44100 Hz clip named after the field,
        // so no such slot stays empty.
        foreach (FieldInfo f in typeof(AudioManager).GetFields())
        {
            if (f.FieldType == typeof(AudioClip))
            {
                f.SetValue(audio, AudioClip.Create(f.Name, 1, 1, 44100, false));
            }
        }
        // hitMaterials and hitSounds run in parallel: index 0 is the pen surface and sound, index
        // 1 the obstacle ones.
        audio.hitMaterials = new PhysicsMaterial2D[] { Surface(0), Surface(1) };
        audio.hitSounds = new AudioClip[] { AudioClip.Create("penHitSound", 1, 1, 44100, false), AudioClip.Create("obstacleHitSound", 1, 1, 44100, false) };
        Obj("LeanTouch").AddComponent<LeanTouch>();
        BuildUI();
    }

    /// <summary>
    /// The table (5 x 8 units), the floor, TableManager, the obstacles with their spawner (off
    /// until the player says yes), the four spawn points and the replay recorder.
    /// </summary>
    public static void BuildTable()
    {
        GameObject table = Obj("Table");
        // A 5 x 8 trigger collider with no rigidbody marks the table's area.
        Box(table, 5, 8, true);
        TableManager tm = Obj("TableManager").AddComponent<TableManager>();
        tm.tableRenderer = Look(table);
        tm.tableSprites = Sprs("table", 3);
        tm.floorRenderer = Obj("Floor").AddComponent<MeshRenderer>();
        tm.floorMats = new Material[] { Mat("floor0"), Mat("floor1"), Mat("floor2") };

        // Four "Spawn" points in the table's local space: top and bottom at y ±2.5, the sides at x
        // ±1.5, each with its own z angle.
        Obj("spawn1", table, 0, 2.5f, 85).tag = "Spawn";
        Obj("spawn2", table, 0, -2.5f, 95).tag = "Spawn";
        Obj("spawn3", table, -1.5f, 0, 5).tag = "Spawn";
        Obj("spawn4", table, 1.5f, 0, -5).tag = "Spawn";

        GameObject level = Obj("LevelObjects");
        GameObject spots = Obj("ObstacleSpots", level);
        // x, y pairs for nine 1 x 1 trigger spots under ObstacleSpots, so Spot4 is at (0, 0) and
        // Spot5 at (0, -3.3).
        float[] xy = { -1.2f, -2, 1.2f, -2, -1.2f, 2, 1.2f, 2, 0, 0, 0, -3.3f, 0, 3.3f, -1.8f, 0, 1.8f, 0 };
        for (int i = 0; i < xy.Length; i += 2)
        {
            Box(Obj("Spot" + i / 2, spots, xy[i], xy[i + 1]), 1, 1, true);
        }

        GameObject obs = Obj("Obstacles", level);
        ObstacleSpawner spawner = obs.AddComponent<ObstacleSpawner>();
        spawner.enabled = false;
        // The spawner gets the spots' parent and the mask 1536 covering the pen and obstacle
        // layers.
        spawner.spawnPosParent = spots.transform;
        spawner.penObsLayer = (1 << PenLayer) | (1 << ObstacleLayer);
        // The dave object sits at local (0, -10) under Obstacles and starts hidden.
        spawner.dave = Look(Obj("dave", obs, 0, -10)).transform;
        spawner.dave.gameObject.SetActive(false);
        Obstacle(obs, "Book", 1.2f, 0.8f, true);
        Obstacle(obs, "Box", 0.8f, 0.8f, true);
        Obstacle p1 = Obstacle(obs, "Portal1", 0.8f, 0.8f, false);
        Obstacle p2 = Obstacle(obs, "Portal2", 0.8f, 0.8f, false);
        // The two portals point at each other.
        p1.pair = p2;
        p2.pair = p1;
        Obstacle(obs, "Spinner", 1.6f, 0.2f, false);

        // Record is added to the object found by the name "Main Camera", so BuildCommon has to run
        // before BuildTable.
        GameObject.Find("Main Camera").AddComponent<Record>();
    }

    static Obstacle Obstacle(GameObject parent, string name, float w, float h, bool solid)
    {
        // Obstacles start hidden on layer 10 with the "Obstacle" tag and two sprites, NAME0 and
        // NAME1.
        GameObject go = Obj(name, parent, "Obstacle", false);
        go.layer = ObstacleLayer;
        Look(go);
        Obstacle o = go.AddComponent<Obstacle>();
        o.sprites = Sprs(name, 2);
        bool portal = name.StartsWith("Portal");
        // Only portals have trigger colliders; every collider uses the obstacle surface.
        Box(go, w, h, portal).sharedMaterial = Surface(1);
        if (!portal)
        {
            // Portals get no body; Book and Box get mass 3, drag 4 and angular drag 4, while the
            // Spinner gets mass 20, drag 10 and angular drag 0.5.
            Body(go, solid ? 3 : 20, solid ? 4 : 10, solid ? 4 : 0.5f);
        }
        o.slideIn = solid;
        // Book and Box get slideIn true and scaleIn 1; portals and the Spinner get false and -1.
        o.scaleIn = solid ? 1 : -1;
        ExitTrigger(go, "TableExitObs");
        return o;
    }

    /// <summary>
    /// A pen on layer 9: a 0.3 x 2 body with its selected image, top circle, number mesh and a
    /// TableExit trigger at its centre; a computer pen also gets its six ray origins and a line.
    /// T may be any pen script; the Pen fields are set when T is a Pen. Children by name:
    /// "Selected", "TopCircle", "Number", "TableExit".
    /// </summary>
    public static GameObject Pen<T>(string name, string tag) where T : MonoBehaviour
    {
        GameObject go = Obj(name, null, tag);
        go.layer = PenLayer;
        // Mass 1, drag 3 and angular drag 2, with a 0.3 x 2 box on the pen surface so hits pick
        // the pen sound.
        Body(go, 1, 3, 2);
        Box(go, 0.3f, 2).sharedMaterial = Surface(0);
        Look(go);
        GameObject selected = Obj("Selected", go, null, false);
        selected.AddComponent<SpriteRenderer>().sprite = Spr("selected");
        GameObject top = Obj("TopCircle", go, 0, 0.8f);
        top.AddComponent<SpriteRenderer>().sprite = Spr("topCircle");
        // The number mesh and the top circle share local position (0, 0.8).
        TextMesh number = Obj("Number", go, 0, 0.8f).AddComponent<TextMesh>();
        ExitTrigger(go, "TableExitPen");
        T script = go.AddComponent<T>();
        Pen pen = script as Pen;
        if (pen != null)
        {
            pen.selectedImage = selected;
            pen.topCircle = top;
            pen.playerNumberMesh = number;
            pen.spriteDefMat = Mat("spriteDefault");
            pen.spriteMaskMat = Mat("spriteMask");
            // These fields, including forceQuantity 40, are set only when the script is a Pen.
            pen.forceQuantity = 40;
        }
        EnemyPen enemy = script as EnemyPen;
        if (enemy != null)
        {
            enemy.line = go.AddComponent<LineRenderer>();
            // Ends point along the pen, sides point across it, near each end.
            float[] ray = { 0, 1.1f, 0, 0, -1.1f, 180, -0.2f, 0.5f, 90, 0.2f, 0.5f, 270, -0.2f, -0.5f, 90, 0.2f, -0.5f, 270 };
            enemy.raycastPositions = new Transform[6];
            for (int i = 0; i < 6; i++)
            {
                enemy.raycastPositions[i] = Obj("Ray" + i, go, ray[i * 3], ray[i * 3 + 1], ray[i * 3 + 2]).transform;
            }
        }
        return go;
    }
}

/// <summary>
/// Stands in for the end panels' Animator clips: once a result panel has been shown for the
/// clip's length (1 s), raise the clip's events, as the animation would.
/// </summary>
public class EndPanelClips : MonoBehaviour
{
    /// <summary>
    /// Seconds the current result panel has been visible; it stops growing once it reaches 1, so
    /// the events fire once per showing.
    /// </summary>
    float shown;

    void Update()
    {
        UIController ui = GetComponent<UIController>();
        GameObject[] panels = { ui.gameOverPanel, ui.gameWinPanel, ui.gameDrawPanel };
        // The first active panel, in the order lose, win, draw, decides which title animation
        // runs.
        int i = System.Array.FindIndex(panels, p => p.activeInHierarchy);
        if (i < 0)
        {
            // With no result panel showing, the timer resets so the next result waits its own full
            // second.
            shown = 0;
            return;
        }
        // The addition runs only while shown is under 1, so the frame that carries it past 1 fires
        // the events once; at 60 fps that is about the 60th frame.
        if (shown < 1f && (shown += Time.deltaTime) >= 1f)
        {
            ui.GameEndButtonsActivate();
            if (i == 0)
            {
                ui.GameLoseTitleAnim();
            }
            else if (i == 1)
            {
                ui.GameWinTitleAnim();
            }
            else
            {
                ui.GameDrawTitleAnim();
            }
        }
    }
}
