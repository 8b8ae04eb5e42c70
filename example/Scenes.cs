/*
 * Builds the objects of each scene in code and registers the builders under their scene names. The
 * main menu sets up GameController's per-pen data arrays and, from them, eight player and eight
 * enemy pen prefabs. It also adds the service objects and the menu decorations, then finishes with
 * BuildCommon. Both match scenes share one builder that adds the common objects, the table, input
 * and turns.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>Builders of the MainMenu, SinglePlayer and PlayerVSPlayer scenes.</summary>
public static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("MainMenu", MainMenu);
        // Both match modes get the same builder; nothing here tells them apart.
        EngineHost.RegisterScene("SinglePlayer", Match);
        EngineHost.RegisterScene("PlayerVSPlayer", Match);
    }

    public static void MainMenu()
    {
        // GameController first: the sign-in that GPGManager starts in its Awake calls back into it.
        GameController gc = SceneKit.Obj("GameController").AddComponent<GameController>();
        gc.penUnlockCoins = new int[] { 100, 150, 200, 250, 300, 400, 500 };
        gc.playerPens = new GameObject[8];
        gc.enemyPens = new GameObject[8];
        gc.penSprites = SceneKit.Sprs("pen", 8);
        gc.penRBodyMLA = new Vector3[8];
        // Offsets are left at their default zero vectors; only the sizes are filled in below.
        gc.penBColliderOffset = new Vector2[8];
        gc.penBColliderSize = new Vector2[8];
        gc.penSelPositions = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            // Heavier pens hit harder and turn less: mass 1..2, angular drag 1.5..4.
            gc.penRBodyMLA[i] = new Vector3(1 + i / 7f, 1.5f, 1.5f + i * 0.35f);
            gc.penBColliderSize[i] = new Vector2(0.3f, 2);
            // i % 4 picks the column at x = -1.5, -0.5, 0.5 or 1.5; pens 0–3 sit at y = -1, pens
            // 4–7 at y = 1. So i = 5 lands at (-0.5, 1, 0).
            gc.penSelPositions[i] = new Vector3(-1.5f + i % 4, i < 4 ? -1 : 1, 0);
            // PenPrefab reads penRBodyMLA[i] and penSprites[i], so both must be set before this
            // call.
            gc.playerPens[i] = PenPrefab(SceneKit.Pen<Pen>("Pen" + i, "Player"), gc, i);
            gc.enemyPens[i] = PenPrefab(SceneKit.Pen<EnemyPen>("EnemyPen" + i, "EnemyPen"), gc, i);
        }
        gc.hitParticleP = SceneKit.Prefab(SceneKit.Obj("HitParticleP"));
        gc.hitParticleE = SceneKit.Prefab(SceneKit.Obj("HitParticleE"));

        GPGManager gpg = SceneKit.Obj("GPGManager").AddComponent<GPGManager>();
        gpg.XPLeaderboardID = "LEADERBOARD_XP_ID";
        gpg.TrophyLeaderboardID = "LEADERBOARD_TROPHY_ID";
        SceneKit.Obj("UnityAd").AddComponent<UnityAd>();
        SceneKit.Obj("FBManager").AddComponent<FBManager>().fbImage = SceneKit.Spr("fbDefault");

        GameObject decor = SceneKit.Obj("MenuDecorations");
        GameObject pens = SceneKit.Obj("MenuPens", decor);
        pens.AddComponent<MenuPenAnim>();
        Image pen = SceneKit.Img("MenuPen0", pens);
        SceneKit.Img("MenuPen1", pens);
        MenuShadowAnim shadow = SceneKit.Img("MenuPenShadow", decor).gameObject.AddComponent<MenuShadowAnim>();
        shadow.img = pen;
        shadow.animTexs = SceneKit.Sprs("menuPenEyes", 2);
        GameObject sparkles = SceneKit.Obj("Sparkles", decor);
        sparkles.AddComponent<Sparkles>();
        SceneKit.Img("Sparkle0", sparkles);
        SceneKit.Img("Sparkle1", sparkles);
        AnimRandUI fire = SceneKit.Obj("FireCrackers", decor).AddComponent<AnimRandUI>();
        fire.animatedObjects = new Animator[2];
        for (int i = 0; i < 2; i++)
        {
            fire.animatedObjects[i] = SceneKit.Obj("FireCrack" + i, fire.gameObject, null, false).AddComponent<Animator>();
        }

        SceneKit.BuildCommon();
    }

    static GameObject PenPrefab(GameObject pen, GameController gc, int type)
    {
        Rigidbody2D rb = pen.GetComponent<Rigidbody2D>();
        // Needs the pen to carry a Rigidbody2D and a SpriteRenderer; the body values come from the
        // vector filled in MainMenu.
        rb.mass = gc.penRBodyMLA[type].x;
        rb.drag = gc.penRBodyMLA[type].y;
        rb.angularDrag = gc.penRBodyMLA[type].z;
        pen.GetComponent<SpriteRenderer>().sprite = gc.penSprites[type];
        return SceneKit.Prefab(pen);
    }

    /// <summary>SinglePlayer and PlayerVSPlayer: GameController spawns the pens on load.</summary>
    public static void Match()
    {
        SceneKit.BuildCommon();
        SceneKit.BuildTable();
        SceneKit.Obj("InputManager").AddComponent<InputManager>().Prefab = SceneKit.LinePrefab();
        SceneKit.Obj("TurnManager").AddComponent<TurnManager>();
    }
}
