/*
 * Builds the hub's place windows under the canvas. Window finds each window by name, sets its
 * title and close button, and adds the given WindowBase subtype with its WindowType. Training,
 * Shop and Explore then add the parts that each kind of window shares, while Progress, Value,
 * Labels and Card fill in rows, items and cards. Item and card templates come from the
 * PlacePrefabs root, which Root returns inactive, and are stored on the windows that use them.
 * BuildCrafting wires the crafting window, and finally the VFXManager root gets one effect
 * template per VFXName and is activated.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class GameSetup
{
    /// <summary>
    /// The hub's windows under the canvas, each with its window type and the arrays and prefabs
    /// its code needs; the prefabs wait under an inactive root; the VFXManager with one effect
    /// prefab per VFXName.
    /// </summary>
    static partial void BuildPlaces(Transform canvas)
    {
        Transform prefabs = Root("PlacePrefabs").transform;

        // WuGuan and HanTan share Training and differ only in their upper-limit row, TiliText or
        // NeiliText.
        Transform wuGuan = Window<WuGuanWindow>(canvas, "WuGuanWindow", WindowType.WuGuan, "武馆");
        Training(wuGuan, "TiliText", "体力上限");
        Transform hanTan = Window<HanTanWindow>(canvas, "HanTanWindow", WindowType.HanTan, "寒潭");
        Training(hanTan, "NeiliText", "内力上限");

        Transform bag = Window<InventoryWindow>(canvas, "InventoryWindow", WindowType.Inventory, "背包");
        // Window returns a transform, so the component is fetched back in order to give it the bag
        // item template.
        bag.GetComponent<InventoryWindow>().itemPrefab = Labels(prefabs, "BagItem", "Name", "Number").gameObject;

        // One shop item template, with its ItemInMarket and its Chosen marker, serves all three
        // shops below.
        GameObject shopItem = Labels(prefabs, "ShopItem", "Name", "Price").gameObject;
        shopItem.AddComponent<ItemInMarket>();
        shopItem.transform.Find("Chosen").gameObject.AddComponent<Text>().text = "已选";
        Shop<MarketWindow>(canvas, "MarketWindow", WindowType.Market, "集市", shopItem);
        Shop<BarWindow>(canvas, "BarWindow", WindowType.Bar, "酒馆", shopItem);
        Shop<DoctorWindow>(canvas, "DoctorWindow", WindowType.Doctor, "医仙", shopItem);

        Explore<MilinWindow>(canvas, "MilinWindow", WindowType.Milin, "密林");
        Explore<BackMountWindow>(canvas, "BackMountWindow", WindowType.BackTrail, "后山");

        Transform smith = Window<BlackSmithWindow>(canvas, "BlackSmithWindow", WindowType.BlackSmith, "铁匠");
        Progress(smith, "锻造中……");
        Value(smith, "ActionText", "行动力");
        Value(smith, "MoneyText", "金钱");
        // Both card templates and the four buttons go into public fields, so Set is not needed
        // here.
        BlackSmithWindow smithWindow = smith.GetComponent<BlackSmithWindow>();
        smithWindow.AttackCard = Card(prefabs, "AttackCard", "攻");
        smithWindow.DefenseCard = Card(prefabs, "DefenseCard", "防");
        smithWindow.cardButtons = new Button[4];
        // Card0 to Card3 each get an Image and then a Button on the same object; the Buttons fill
        // cardButtons in order.
        for (int i = 0; i < 4; i++)
        {
            smith.Find("Cards/Card" + i).gameObject.AddComponent<Image>();
            smithWindow.cardButtons[i] = smith.Find("Cards/Card" + i).gameObject.AddComponent<Button>();
        }

        BuildCrafting(canvas);

        GameObject vfx = Root("VFXManager");
        VFXManager manager = vfx.AddComponent<VFXManager>();
        // GetNames lists the enum's names in order of their values, so vfxPrefabs[i] is the
        // template found under PlacePrefabs by the i-th VFXName.
        string[] names = System.Enum.GetNames(typeof(VFXName));
        manager.vfxPrefabs = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject effect = prefabs.Find(names[i]).gameObject;
            // Each effect template gets an Image, a CanvasGroup and a VFXController, in that
            // order.
            effect.AddComponent<Image>();
            effect.AddComponent<CanvasGroup>();
            effect.AddComponent<VFXController>();
            manager.vfxPrefabs[i] = effect;
        }
        // The manager root is activated only after its array is full; the PlacePrefabs root stays
        // inactive.
        vfx.SetActive(true);
    }

    /// <summary>The crafting window: two tabs, the item pack's three slots, six recipe rows, fifteen bag slots.</summary>
    static void BuildCrafting(Transform canvas)
    {
        Transform craft = Window<CraftSystemWindow>(canvas, "CraftSystemWindow", WindowType.Crafting, "制作");
        // tagButtons is private and receives Tag0 at index 0 and Tag1 at index 1.
        Set(craft.GetComponent<CraftSystemWindow>(), "tagButtons", new[]
        {
            LabelledButton(craft, "Tag0", "配方").GetComponent<Button>(), LabelledButton(craft, "Tag1", "背包").GetComponent<Button>()
        });

        Transform pack = craft.Find("ItemPack");
        ItemPack_CraftSytem itemPack = pack.gameObject.AddComponent<ItemPack_CraftSytem>();
        pack.Find("DesPanel/Text").gameObject.AddComponent<Text>();
        itemPack.targetItemImage = pack.Find("Target/Image").gameObject.AddComponent<Image>();
        itemPack.targetBackGround = pack.Find("Target").gameObject.AddComponent<Image>();
        itemPack.targetName = pack.Find("Target/Name").gameObject.AddComponent<Text>();
        itemPack.craftingButton = LabelledButton(pack, "CraftingButton", "制作").GetComponent<Button>();
        // The button's label Text is read back with GetComponent, which finds it because
        // LabelledButton has just added it.
        itemPack.craftingButtonText = pack.Find("CraftingButton/Text").GetComponent<Text>();
        // These are four parallel arrays of length 3. Index i of each comes from Slot i: the
        // background on the slot, the icon on Image (which also gets a Button), the cover on Cover
        // and the name on Name.
        itemPack.images = new Image[3];
        itemPack.imageCover = new Image[3];
        itemPack.backGroundImage = new Image[3];
        itemPack.itemNames = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            Transform slot = pack.Find("Slot" + i);
            itemPack.backGroundImage[i] = slot.gameObject.AddComponent<Image>();
            itemPack.images[i] = slot.Find("Image").gameObject.AddComponent<Image>();
            slot.Find("Image").gameObject.AddComponent<Button>();
            itemPack.imageCover[i] = slot.Find("Cover").gameObject.AddComponent<Image>();
            itemPack.itemNames[i] = slot.Find("Name").gameObject.AddComponent<Text>();
        }

        Transform bluePrint = craft.Find("BluePrintPack");
        BluePrintPack_CraftSystem bluePrintPack = bluePrint.gameObject.AddComponent<BluePrintPack_CraftSystem>();
        // Row0 to Row5 each get a Button and a Text; the rows are not stored on the pack here.
        for (int i = 0; i < 6; i++)
        {
            Transform row = bluePrint.Find("BluePrintList/List/Row" + i);
            row.gameObject.AddComponent<Button>();
            row.gameObject.AddComponent<Text>();
        }
        bluePrintPack.upButton = LabelledButton(bluePrint, "UpButton", "上一页").GetComponent<Button>();
        bluePrintPack.downButton = LabelledButton(bluePrint, "DownButton", "下一页").GetComponent<Button>();
        bluePrintPack.onlyUsableToggle = bluePrint.Find("OnlyUsable").gameObject.AddComponent<Toggle>();
        bluePrint.Find("OnlyUsable/Text").gameObject.AddComponent<Text>().text = "只看可制作";

        Transform inventory = craft.Find("InventoryPack");
        InventoryPack_CraftSystem inventoryPack = inventory.gameObject.AddComponent<InventoryPack_CraftSystem>();
        // Slot0 to Slot14 each get a background Image with a pointer trigger, an ItemImage and a
        // Number text.
        for (int i = 0; i < 15; i++)
        {
            Transform slot = inventory.Find("List/Slot" + i);
            slot.gameObject.AddComponent<Image>();
            slot.gameObject.AddComponent<EventTriggerScriptable>();
            slot.Find("ItemImage").gameObject.AddComponent<Image>();
            slot.Find("Number").gameObject.AddComponent<Text>();
        }
        inventoryPack.leftButton = LabelledButton(inventory, "LeftButton", "上一页").GetComponent<Button>();
        inventoryPack.rightButton = LabelledButton(inventory, "RightButton", "下一页").GetComponent<Button>();
        inventoryPack.pageNumText = inventory.Find("PageNum").gameObject.AddComponent<Text>();
    }

    /// <summary>A window at the path with its title, close button and window type.</summary>
    static Transform Window<T>(Transform canvas, string name, WindowType type, string title) where T : WindowBase
    {
        Transform window = canvas.Find(name);
        window.Find("Title").gameObject.AddComponent<Text>().text = title;
        LabelledButton(window, "Close", "关闭");
        // T must derive from WindowBase, which is what makes thisWindowType available on the
        // component added here.
        window.gameObject.AddComponent<T>().thisWindowType = type;
        return window;
    }

    /// <summary>
    /// Adds the shared training parts: the start button, a progress bar labelled for training, and
    /// value rows for action, hunger and the window's own upper limit at maxPath.
    /// </summary>
    static void Training(Transform window, string maxPath, string maxLabel)
    {
        LabelledButton(window, "XiuLianButton", "修炼");
        Progress(window, "修炼中……");
        Value(window, "ActionText", "行动力");
        Value(window, "HungerText", "饱腹");
        Value(window, maxPath, maxLabel);
    }

    /// <summary>
    /// Builds a shop window of type T, hands it the shared item template, and adds the description
    /// text and the buy button.
    /// </summary>
    static void Shop<T>(Transform canvas, string name, WindowType type, string title, GameObject itemPrefab) where T : ShopWindowBase
    {
        Transform shop = Window<T>(canvas, name, type, title);
        shop.GetComponent<T>().itemPrefab = itemPrefab;
        shop.Find("DesPack/Text").gameObject.AddComponent<Text>();
        LabelledButton(shop, "BuyButton", "购买");
    }

    /// <summary>
    /// Builds an explore window of type T, stores its explore button, and adds the progress bar,
    /// the reward money text and the action value.
    /// </summary>
    static void Explore<T>(Transform canvas, string name, WindowType type, string title) where T : ExploreWindow
    {
        Transform window = Window<T>(canvas, name, type, title);
        window.GetComponent<T>().exploreButton = LabelledButton(window, "ExploreButton", "探索").GetComponent<Button>();
        Progress(window, "探索中……");
        window.Find("RewardPack/RewardMoney").gameObject.AddComponent<Text>();
        Value(window, "ActionText", "行动力");
    }

    static void Progress(Transform window, string des)
    {
        // Only the fill image and the description text are added, and the description is set at
        // build time.
        window.Find("ProgressPack/ProgressFill").gameObject.AddComponent<Image>();
        window.Find("ProgressPack/ProgressDes").gameObject.AddComponent<Text>().text = des;
    }

    /// <summary>A label with a Value child whose text starts as a number.</summary>
    static void Value(Transform window, string path, string label)
    {
        window.Find(path).gameObject.AddComponent<Text>().text = label;
        // The Value child under the label starts at "0".
        window.Find(path + "/Value").gameObject.AddComponent<Text>().text = "0";
    }

    /// <summary>A clickable slot with an icon and the named texts.</summary>
    static Transform Labels(Transform parent, string name, params string[] texts)
    {
        Transform slot = parent.Find(name);
        slot.gameObject.AddComponent<Image>();
        slot.gameObject.AddComponent<Button>();
        slot.Find("Icon").gameObject.AddComponent<Image>();
        foreach (string text in texts)
        {
            // Each name in texts is looked up as a child of the slot and gets a Text; with no
            // names, only the two images and the Button are added.
            slot.Find(text).gameObject.AddComponent<Text>();
        }
        return slot;
    }

    /// <summary>
    /// Wires a base card template: its Image, a Type text set to the given letter, and a
    /// SingleBaseCard whose private valueText field receives the Value child's Text.
    /// </summary>
    static SingleBaseCard Card(Transform prefabs, string name, string type)
    {
        Transform card = prefabs.Find(name);
        card.gameObject.AddComponent<Image>();
        card.Find("Type").gameObject.AddComponent<Text>().text = type;
        SingleBaseCard single = card.gameObject.AddComponent<SingleBaseCard>();
        Set(single, "valueText", card.Find("Value").gameObject.AddComponent<Text>());
        return single;
    }
}
