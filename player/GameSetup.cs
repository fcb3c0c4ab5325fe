/*
 * Builds the objects of both scenes and fills in their fields. Register ties each
 * SceneControl.SceneName value to its builder, and Start registers and then loads the start menu.
 * BuildStartMenu makes the GameManager root and the menu canvas. BuildMain makes the sprite,
 * helper, animation and cheat roots, the overlay canvas with its tooltip, warning and sleep
 * panels, and the main canvas with the hub, plot system and dialogue; it then calls BuildPlaces
 * and BuildBattle before adding UIManager. The helpers below add common pieces: LabelledButton,
 * BlackScreen, FullScreen and StatIcons for UI, Sprites for named sprite arrays, and Set for
 * private fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the two scenes: it makes the objects that the scenes hold and that nothing
/// looks up by name, and sets the inspector values the game's code relies on. Everything the code
/// finds by path or type is made by the engine stand-in when first asked for. Each root is built
/// inactive and woken at the end, as a scene's objects wake after they are all loaded.
/// </summary>
public static partial class GameSetup
{
    /// <summary>Registers both scenes by build index (SceneControl.SceneName).</summary>
    public static void Register()
    {
        // The enum value cast to int serves as the scene's index.
        Engine.RegisterScene((int)SceneControl.SceneName.StartMenu, BuildStartMenu);
        Engine.RegisterScene((int)SceneControl.SceneName.Main, BuildMain);
    }

    /// <summary>Starts as Unity does: the first scene, then the frames.</summary>
    public static void Start()
    {
        // Registration comes first so that the index given to LoadFirstScene already has a
        // builder.
        Register();
        Engine.LoadFirstScene((int)SceneControl.SceneName.StartMenu);
    }

    static void BuildStartMenu()
    {
        GameObject manager = Root("GameManager");
        GameManager gameManager = manager.AddComponent<GameManager>();
        gameManager.platform = Platform.PC;
        // The scene's block starts a new game at the main line's first segment.
        gameManager.tempDataBlock = new TempDataBlock { currentMainPlotSeg = 0 };
        manager.AddComponent<DataBaseAccess>();
        manager.AddComponent<SaveLoadManager>();
        manager.AddComponent<Sound>();

        GameObject canvas = Root("Canvas");
        UIManager_StartMenu menu = canvas.AddComponent<UIManager_StartMenu>();
        // The three buttons are, in order, start, continue and quit; start sits at y = 100,
        // continue keeps its default position, and quit sits at y = -100.
        menu.startGameButton = LabelledButton(canvas.transform, "StartGame", "开始游戏").GetComponent<Button>();
        menu.LoadButton = LabelledButton(canvas.transform, "Continue", "继续游戏").GetComponent<Button>();
        menu.quitButton = LabelledButton(canvas.transform, "Exit", "退出游戏").GetComponent<Button>();
        menu.startGameButton.transform.localPosition = new Vector3(0, 100);
        menu.quitButton.transform.localPosition = new Vector3(0, -100);
        // buttonStartPos is placed far to the left, at x = -1500.
        canvas.transform.Find("buttonStartPos").localPosition = new Vector3(-1500, 0);
        canvas.transform.Find("Panel").gameObject.AddComponent<Image>();
        BlackScreen(canvas.transform, "BlackPanel");

        // The manager root is activated before the canvas.
        manager.SetActive(true);
        canvas.SetActive(true);
    }

    static void BuildMain()
    {
        GameObject sprites = Root("SpriteManager");
        SpriteManager spriteManager = sprites.AddComponent<SpriteManager>();
        // The item icon dictionary starts empty, and nothing is added to it here.
        spriteManager.itemsIconImages = new Dictionary<string, Sprite>();
        // Array sizes follow the enums, with one sprite per StatType, CharName and ItemLevel
        // value, and fixed counts for the rest; for example, Sprites("frame", 4) gives frame0 to
        // frame3.
        spriteManager.statImages = Sprites("stat", System.Enum.GetValues(typeof(StatType)).Length);
        spriteManager.itemFrameIamges = Sprites("frame", 4);
        spriteManager.tagSprite = Sprites("tag", 2);
        spriteManager.charHeadProtraits = Sprites("portrait", System.Enum.GetValues(typeof(CharName)).Length);
        spriteManager.itemLevelBg = Sprites("level", System.Enum.GetValues(typeof(ItemLevel)).Length);
        spriteManager.mijiCardCamp = Sprites("camp", 2);

        GameObject helpers = Root("Helpers");
        helpers.AddComponent<TypingAnim>();
        GameObject animation = Root("AnimationBase");
        animation.AddComponent<AnimationBase>();
        GameObject cheat = Root("NormalCheat");
        cheat.AddComponent<NormalCheat>();

        GameObject overlay = Root("Canvas_Overlay");
        // A sorting order of 1 puts this canvas above canvases left at the default order of 0.
        overlay.AddComponent<Canvas>().sortingOrder = 1;
        BlackScreen(overlay.transform, "BlackScreen");
        Transform tooltip = overlay.transform.Find("ToolTipModule");
        tooltip.Find("Panel/Text").gameObject.AddComponent<Text>();
        LabelledButton(tooltip, "Panel/ConfirmButton", "使用");
        tooltip.gameObject.AddComponent<TooltipAppearance>();
        // ShowBox and its Shadow child both get a Text, and both Texts are stored on the manager.
        WarningMsgManager warning = overlay.transform.Find("WarningMsg").gameObject.AddComponent<WarningMsgManager>();
        warning.ShowBox = overlay.transform.Find("WarningMsg/ShowBox").gameObject.AddComponent<Text>();
        warning.ShowBoxVisual = overlay.transform.Find("WarningMsg/ShowBox/Shadow").gameObject.AddComponent<Text>();
        Transform sleep = overlay.transform.Find("SleepWarningPanel");
        sleep.Find("Panel/Text").gameObject.AddComponent<Text>().text = "还有行动力未用完，确定要休息吗？";
        LabelledButton(sleep, "Panel/ConfirmButton", "确定");
        LabelledButton(sleep, "Panel/CancelButton", "取消");
        sleep.gameObject.AddComponent<SleepWarningPanel>();

        GameObject canvas = Root("Canvas");
        // The main canvas is given a 1920 by 1080 size before its children are wired.
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        canvas.AddComponent<CanvasScaler>();
        canvas.transform.Find("BgImage").gameObject.AddComponent<Image>();
        Transform baseScene = canvas.transform.Find("BaseScene");
        baseScene.gameObject.AddComponent<CanvasGroup>();
        baseScene.gameObject.AddComponent<BaseScene>();
        // Each entry has the form "child:label"; for example, "SleepButton:睡觉" gives the button
        // SleepButton the label 睡觉. There are twelve hub buttons in all.
        string[] hub = { "WuGuanButton:武馆", "MiLinButton:密林", "MountButton:后山", "MarketButton:集市", "HanTanButton:寒潭", "InventoryButton:背包",
                         "CraftingButton:制作", "BlackSmithButton:铁匠", "BarButton:酒馆", "OlderButton:神秘老者", "DocButton:医仙", "SleepButton:睡觉" };
        foreach (string entry in hub)
        {
            string[] parts = entry.Split(':');
            LabelledButton(baseScene, parts[0], parts[1]);
        }
        Transform top = canvas.transform.Find("TopMostProperties");
        // The top bar's stat icons are built for the player side.
        StatIcons(top.Find("CharacterStatUI"), true);
        // The action and money texts start at "0".
        top.Find("ActionBar/Text").gameObject.AddComponent<Text>().text = "0";
        top.Find("MoneyPack/Value").gameObject.AddComponent<Text>().text = "0";
        top.gameObject.AddComponent<TopMostPropertyPanel>();

        PlotSystem plots = canvas.transform.Find("PlotSystem").gameObject.AddComponent<PlotSystem>();
        // The main plot is a single asset, while the series and random plots are every asset of
        // their type in their folders; each list is empty when its folder has none.
        plots.mainPlotStory = Resources.Load<Plot_MultipleSeg>("Plots/Plot_Main");
        plots.allAvailableSeqStory = new List<Plot_MultipleSeg>(Resources.LoadAll<Plot_MultipleSeg>("Plots/Series"));
        plots.allAvailableRanStory = new List<Plot_Random>(Resources.LoadAll<Plot_Random>("Plots/Random"));
        Transform talk = canvas.transform.Find("PlotTalk");
        talk.gameObject.AddComponent<CanvasGroup>();
        FullScreen(talk);
        talk.Find("ChoosePanelPack/Title").gameObject.AddComponent<Text>();
        // Choice0 to Choice2 get buttons with empty labels.
        for (int i = 0; i < 3; i++)
        {
            LabelledButton(talk, "ChoosePanelPack/Choice" + i, string.Empty);
        }
        PlotTalk plotTalk = talk.gameObject.AddComponent<PlotTalk>();
        // DialogView sits on the same object as PlotTalk and receives the choice pack as its
        // ChoosePack.
        plotTalk.dialogView = talk.gameObject.AddComponent<DialogView>();
        plotTalk.dialogView.ChoosePack = talk.Find("ChoosePanelPack");

        // BuildBattle has to run before the UIManager line below, because that line fetches the
        // BattleSceneUI that BuildBattle adds; called later, GetComponent would find none.
        BuildPlaces(canvas.transform);
        BuildBattle(canvas.transform, overlay.transform);
        // The dialogue draws above the places and the battle.
        talk.SetAsLastSibling();
        Set(canvas.AddComponent<UIManager>(), "battleSceneUI", canvas.transform.Find("BattleScene").GetComponent<BattleSceneUI>());

        // The roots are activated in this order, once every component and field is in place.
        sprites.SetActive(true);
        helpers.SetActive(true);
        animation.SetActive(true);
        overlay.SetActive(true);
        canvas.SetActive(true);
        cheat.SetActive(true);
    }

    /// <summary>The windows of the hub's places, each with its window type.</summary>
    static partial void BuildPlaces(Transform canvas);

    /// <summary>The battle screen under the canvas.</summary>
    static partial void BuildBattle(Transform canvas, Transform overlay);

    /// <summary>
    /// Makes a named root object and deactivates it at once, so its components stay inactive until
    /// the caller activates it.
    /// </summary>
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Makes count sprites, each named name plus its index; a count of zero gives an empty array.
    /// </summary>
    static Sprite[] Sprites(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = new Sprite { name = name + i };
        }
        return sprites;
    }

    /// <summary>A button at the path with a Text child carrying its label.</summary>
    static Transform LabelledButton(Transform parent, string path, string label)
    {
        Transform button = parent.Find(path);
        button.gameObject.AddComponent<Image>();
        button.gameObject.AddComponent<Button>();
        // The button needs a child named Text, which receives the label; an empty label leaves
        // that Text blank.
        button.Find("Text").gameObject.AddComponent<Text>().text = label;
        return button;
    }

    /// <summary>
    /// Turns the named child into a full-screen panel with a CanvasGroup, a Text child and a
    /// BlackScreenCtrl, stretched by FullScreen.
    /// </summary>
    static void BlackScreen(Transform parent, string name)
    {
        Transform panel = parent.Find(name);
        panel.gameObject.AddComponent<CanvasGroup>();
        panel.Find("Text").gameObject.AddComponent<Text>();
        panel.gameObject.AddComponent<BlackScreenCtrl>();
        FullScreen(panel);
    }

    /// <summary>A panel that fills the screen in the game, taking the pointer from what it covers.</summary>
    static void FullScreen(Transform panel)
    {
        panel.gameObject.AddComponent<Image>();
        // The cast needs a RectTransform and throws InvalidCastException otherwise; anchors of 0
        // and 1 stretch the panel to its parent's edges.
        RectTransform rect = (RectTransform)panel;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
    }

    /// <summary>The six stat icons of a StatUI, each with its stack count, tooltip and click.</summary>
    static StatUI StatIcons(Transform parent, bool isPlayer)
    {
        for (int i = 0; i < 6; i++)
        {
            // Stat0 to Stat5 each get an icon, a Stack text, a ToolTipSetting and a pointer
            // trigger.
            Transform icon = parent.Find("Stat" + i);
            icon.gameObject.AddComponent<Image>();
            icon.Find("Stack").gameObject.AddComponent<Text>();
            icon.gameObject.AddComponent<ToolTipSetting>();
            icon.gameObject.AddComponent<EventTriggerScriptable>();
        }
        StatUI stat = parent.gameObject.AddComponent<StatUI>();
        // isPlayer is set by reflection, like the other private fields.
        Set(stat, "isPlayer", isPlayer);
        return stat;
    }

    /// <summary>Sets a private serialized field, as the inspector does.</summary>
    static void Set(object target, string field, object value)
    {
        // These flags find public and non-public instance fields declared on the runtime type,
        // plus public inherited ones; a private field of a base class is not found. A name with no
        // match makes GetField return null, and SetValue then throws NullReferenceException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
            .SetValue(target, value);
    }
}
