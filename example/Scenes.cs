// The scene files: what Unity's scenes 0 "Loading" and 1 "Main" hold, built with the engine stand-in's Host.
// The example and the tests build the same scenes.
using System;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// One AudioClip per name goes to SoundManager, and code plays them by these names, e.g.
    /// "construct" in BuildingPanel.Build.
    /// </summary>
    public static readonly string[] Sounds =
    {
        "button", "step", "coin", "construct", "pvp_win", "pvp_lose", "dice_roll_up",
        "voice_dice_01", "voice_dice_02", "voice_dice_03", "voice_dice_04", "voice_dice_05", "voice_dice_06",
        "voice_dice_en_01", "voice_dice_en_02", "voice_dice_en_03", "voice_dice_en_04", "voice_dice_en_05", "voice_dice_en_06",
    };

    /// <summary>
    /// The board's tile types, start first.
    /// </summary>
    public static int[] Board = { UIRoom.TYPE_START, 11, 41, 21, 31, 51, 12, 61, 42, 32, 62, 43, 13, 22, 33, 51 };

    /// <summary>
    /// Points the game's settings at the server stand-in and registers the two scenes and the layer table.
    /// </summary>
    public static void Register(GameServer.Server server)
    {
        // Must run before the first LoadScene, since the scene builders read timeUrl and the layer
        // table set here.
        UserController.ServerURL = server.Url;
        timeUrl = server.TimeUrl;
        Host.Layers["Dice"] = 8;
        // Scenes take their index in registration order, so Loading is 0 and Main is 1.
        Host.AddScene("Loading", BuildLoading);
        Host.AddScene("Main", BuildMain);
    }

    /// <summary>
    /// Kept from Register until BuildMain hands it to TimeManager.
    /// </summary>
    static string timeUrl;

    static void BuildLoading()
    {
        // The managers live on one object that a loader keeps across scenes, made once per run.
        if (BillingManager.Instance == null)
        {
            var managers = new GameObject("Managers");
            UnityEngine.Object.DontDestroyOnLoad(managers);
            Host.Add<BillingManager>(managers);
            // Six sprites each for the shop's rolls, gems and tops, and five building sprites
            // named building_00 to building_04 by the {0:00} format.
            Host.Add<SpriteManager>(managers, s =>
            {
                s.ShopRolls = Sprites("shop_rolls_", 6);
                s.ShopGems = Sprites("shop_gems_", 6);
                s.ShopTop = Sprites("shop_top_", 6);
                s.sprites = Enumerable.Range(0, 5).Select(i => new Sprite { name = string.Format("building_{0:00}", i) }).ToArray();
            });
        }
        // Each scene has its own Canvas root, so printed paths of its UI start with "Canvas/".
        var canvas = new GameObject("Canvas").transform;
        Add<LoadingPanel>("LoadingPanel", canvas, p =>
        {
            // The two login buttons are moved under the panel's buttons object.
            p.btnGoogle.transform.SetParent(p.buttons.transform);
            p.btnFacebook.transform.SetParent(p.buttons.transform);
        });
        // Each scene builds its own MessagePopup.
        Popup<MessagePopup>("MessagePopup", canvas);
    }

    static void BuildMain()
    {
        // The camera carries CameraRatio on the same object.
        Add<Camera>("Main Camera", null).gameObject.AddComponent<CameraRatio>();
        var background = new GameObject("Background");
        // This SpriteRenderer is one of those Program prints by sprite name when it changes.
        background.AddComponent<SpriteRenderer>();
        Host.Add<BackgroundManager>(background, b =>
        {
            b.backgrounds = Sprites("background_", 3);
            b.backgroundsTrip = Sprites("background_trip_", 2);
        });
        // Sprite sets named by colour, in the counts given: white, black and red five each, gold
        // seven, green four and violet two.
        Add<RoomManager>("RoomManager", null, r =>
        {
            r.texWhite = Sprites("white_", 5);
            r.texBlack = Sprites("black_", 5);
            r.texGold = Sprites("gold_", 7);
            r.texRed = Sprites("red_", 5);
            r.texGreen = Sprites("green_", 4);
            r.texViolet = Sprites("violet_", 2);
        });
        Add<SoundManager>("SoundManager", null, s =>
        {
            s.clips = Sounds.Select(n => new AudioClip { name = n }).ToArray();
        });
        Add<TimeManager>("TimeManager", null, t => t.timeServer = timeUrl);
        BuildDice();
        var canvas = new GameObject("Canvas").transform;
        var board = new GameObject("Board").transform;
        board.SetParent(canvas);
        // One UIRoom is built per Board entry, Room0 to Room15 under Board, each with a
        // CanvasGroup on its image. roomTypes is the Board array itself, not a copy.
        Add<Player>("Player", canvas, p =>
        {
            p.rooms = Enumerable.Range(0, Board.Length).Select(i => Add<UIRoom>("Room" + i, board, r =>
                r.imgRoom.gameObject.AddComponent<CanvasGroup>())).ToArray();
            p.roomTypes = Board;
        });
        Add<GamePanel>("GamePanel", canvas);
        Add<BuildingPanel>("BuildingPanel", canvas, p =>
        {
            // Five name texts and five level texts, txtName0 to txtName4 and txtLevel0 to
            // txtLevel4. Refresh fills no more than the sheet's building count.
            p.txtName = Children<Text>(p.gameObject, "txtName", 5);
            p.txtLevel = Children<Text>(p.gameObject, "txtLevel", 5);
        });
        Add<PVPPanel>("PVPPanel", canvas, p =>
        {
            p.texSafe = Sprites("safe_", 3);
            p.texResult = Sprites("result_", 2);
            // The two safe buttons are made under select but are not stored on the panel.
            Children<Button>(p.select, "safe", 2);
            p.imgSafes = Children<Image>(p.safes.gameObject, "imgSafe", 2);
        });
        Add<RankingPanel>("RankingPanel", canvas, p =>
        {
            // The ranking item template lives hidden under the panel.
            p.prefab = Add<UIRankingItem>("RankingItem", p.transform);
            p.prefab.gameObject.SetActive(false);
            p.buttons = Children<Toggle>(p.gameObject, "tab", 3);
        });
        Add<UIMessage>("UIMessage", canvas);
        Popup<MessagePopup>("MessagePopup", canvas);
        Popup<AdPopup>("AdPopup", canvas);
        Popup<CouponPopup>("CouponPopup", canvas);
        // Two texts each for level, income and capacity.
        Popup<BuildingUpgradePopup>("BuildingUpgradePopup", canvas, p =>
        {
            p.txtLevel = Children<Text>(p.gameObject, "txtLevel", 2);
            p.txtIncome = Children<Text>(p.gameObject, "txtIncome", 2);
            p.txtCapacity = Children<Text>(p.gameObject, "txtCapacity", 2);
        });
        Popup<ExitPopup>("ExitPopup", canvas);
        Popup<ShopPopup>("ShopPopup", canvas, p =>
        {
            // Six shop items, each with its own description, price and image child; the arrays
            // share the item's index.
            p.items = Enumerable.Range(0, 6).Select(i => Child("item" + i, p.transform)).ToArray();
            p.txtDesc = p.items.Select(i => Add<Text>("txtDesc", i.transform)).ToArray();
            p.txtPrice = p.items.Select(i => Add<Text>("txtPrice", i.transform)).ToArray();
            p.imgItem = p.items.Select(i => Add<Image>("imgItem", i.transform)).ToArray();
        });
        Popup<PVPAdPopup>("PVPAdPopup", canvas);
        Popup<OptionPopup>("OptionPopup", canvas);
        Popup<MissionPopup>("MissionPopup", canvas);
        Popup<TutorialPopup>("TutorialPopup", canvas);
    }

    /// <summary>
    /// The die: a body with six face colliders on the Dice layer, named by their number, opposite faces adding up to 7,
    /// on the camera's ray.
    /// </summary>
    static void BuildDice()
    {
        var die = new GameObject("Die");
        var body = die.AddComponent<Rigidbody>();
        var renderer = die.AddComponent<Renderer>();
        // Face i+1 sits at faces[i]: faces 1 and 6 lie on z, 2 and 5 on y, and 3 and 4 on x, each
        // pair on opposite sides, so opposite faces add up to 7.
        Vector3[] faces = { new Vector3(0, 0, -0.5f), new Vector3(0, 0.5f, 0), new Vector3(0.5f, 0, 0),
            new Vector3(-0.5f, 0, 0), new Vector3(0, -0.5f, 0), new Vector3(0, 0, 0.5f) };
        for (int i = 0; i < 6; i++)
        {
            var face = new GameObject((i + 1).ToString());
            face.transform.SetParent(die.transform);
            face.transform.localPosition = faces[i];
            // The Dice layer number comes from the table that Register fills, so Register must run
            // first.
            face.layer = Host.Layers["Dice"];
            face.AddComponent<Collider>().radius = 0.3f;
        }
        Add<UIDice>("UIDice", null, d =>
        {
            d.tmDice = die.transform;
            d.bodyDice = body;
            d.renderer = renderer;
            // Five die materials, dice_0 to dice_4.
            d.matDice = Enumerable.Range(0, 5).Select(i => new Material { name = "dice_" + i }).ToArray();
            d.dicePosition = Vector3.zero;
            d.posPower = new[] { new Vector2(-100, 0), new Vector2(0, 50), new Vector2(100, 0) };
            d.anglePower = new[] { 45f, -45f };
        });
    }

    /// <summary>
    /// With a null parent, the object stays a scene root.
    /// </summary>
    static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent);
        return go;
    }

    static T Add<T>(string name, Transform parent, Action<T> setup = null) where T : Component
    {
        return Host.Add(Child(name, parent), setup);
    }

    /// <summary>
    /// A popup: its object with the "Box" child that BasePopup scales.
    /// </summary>
    static T Popup<T>(string name, Transform parent, Action<T> setup = null) where T : Component
    {
        // The Box child exists before the popup component is added.
        var go = Child(name, parent);
        Child("Box", go.transform);
        return Host.Add(go, setup);
    }

    /// <summary>
    /// Names run from name0 to name(count-1). For example, Children&lt;Text&gt;(go, "txtLevel", 2)
    /// makes txtLevel0 and txtLevel1.
    /// </summary>
    static T[] Children<T>(GameObject parent, string name, int count) where T : Component
    {
        return Enumerable.Range(0, count).Select(i => Add<T>(name + i, parent.transform)).ToArray();
    }

    /// <summary>
    /// Sprite names run from prefix0 upward, e.g. Sprites("safe_", 3) gives safe_0, safe_1 and
    /// safe_2.
    /// </summary>
    static Sprite[] Sprites(string prefix, int count)
    {
        return Enumerable.Range(0, count).Select(i => new Sprite { name = prefix + i }).ToArray();
    }

    /// <summary>
    /// Builds the slash path from the root down, e.g. Canvas/Board/Room3.
    /// </summary>
    public static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
