/*
 * Shows owned items as buttons and applies their use. ShowItems filters GameData's owned items
 * through IsShown into shownItems, adds slots when needed and fills them. A slot click looks up
 * its index in shownItems and sets the tooltip's confirm to UseItem. UseItem changes GameData,
 * removes one copy and redraws. Subclasses change the filter, the usability and the use through
 * the three virtual methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bag: one slot per owned item; a click shows its tooltip, whose confirm button eats a food,
/// takes a medicine or learns a miji.
/// </summary>
public class InventoryWindow : WindowBase
{
    public GameObject itemPrefab;

    private Transform itemPack;
    protected TooltipAppearance toolTip;
    /// <summary>
    /// Slots are created on demand and never destroyed. When fewer items are shown, the extra slots
    /// are only hidden.
    /// </summary>
    private List<Button> slots = new List<Button>();
    /// <summary>
    /// Item ids in slot order: slot i shows shownItems[i]. The list is rebuilt on every ShowItems.
    /// </summary>
    private List<string> shownItems = new List<string>();

    public override void Init()
    {
        base.Init();
        // Kept apart from Init so the battle bag can run InitSlots with its own setup instead of
        // base.Init.
        InitSlots();
    }

    protected void InitSlots()
    {
        itemPack = transform.Find("ItemPack");
        toolTip = GameObject.Find("ToolTipModule").GetComponent<TooltipAppearance>();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        ShowItems();
    }

    private void OnDisable()
    {
        if (toolTip != null)
        {
            // Hides the tooltip whenever the bag closes, so it is not left on screen over other
            // windows.
            toolTip.Hide();
        }
    }

    /// <summary>
    /// Fills the slots in the order the items were first owned, making more slots when needed.
    /// </summary>
    private void ShowItems()
    {
        shownItems.Clear();
        foreach (var item in gd.OwnedItems)
        {
            if (IsShown(DataBaseAccess.Instance.AllItems[item.Key]))
            {
                shownItems.Add(item.Key);
            }
        }
        while (slots.Count < shownItems.Count)
        {
            Button slot = Instantiate(itemPrefab).GetComponent<Button>();
            slot.transform.SetParent(itemPack);
            slot.transform.localScale = Vector3.one;
            // Reads the count before Add, so the first slot gets index 0. The lambda keeps its own
            // copy of the index, unlike a shared loop variable.
            int index = slots.Count;
            slot.onClick.AddListener(() => OnClickItem(index));
            slots.Add(slot);
        }
        for (int i = 0; i < slots.Count; i++)
        {
            // Hidden slots keep their old icon and text until ShowItems fills them again.
            slots[i].gameObject.SetActive(i < shownItems.Count);
            if (i < shownItems.Count)
            {
                ItemBase item = DataBaseAccess.Instance.AllItems[shownItems[i]];
                int num = gd.OwnedItems[item.ID];
                slots[i].gameObject.name = item.ID;
                slots[i].transform.Find("Icon").GetComponent<Image>().sprite = SpriteManager.Instance.GetItemIconImage(item.ID);
                slots[i].GetComponent<Image>().sprite = SpriteManager.Instance.GetItemLevelBGColor(item.itemLevel);
                slots[i].transform.Find("Name").GetComponent<Text>().text = item.Name;
                // A count of 1 shows nothing; a count of 3 shows "3".
                slots[i].transform.Find("Number").GetComponent<Text>().text = num > 1 ? num.ToString() : string.Empty;
            }
        }
    }

    private void OnClickItem(int index)
    {
        string id = shownItems[index];
        ItemBase item = DataBaseAccess.Instance.AllItems[id];
        // Each click replaces the confirm callback, so confirming always uses the item clicked
        // last.
        toolTip.SetConfirmCallBack(() => UseItem(id));
        toolTip.Show(GetDes(item), slots[index].gameObject, IsUsable(item));
        Sound.Instance.PlayEffect("点击物品", false);
    }

    /// <summary>
    /// Miji are listed while not learned yet; every other owned item is listed.
    /// </summary>
    protected virtual bool IsShown(ItemBase item)
    {
        return item.type != ItemType.MiJi || gd.OwnedMiji.Contains(item.ID);
    }

    protected virtual bool IsUsable(ItemBase item)
    {
        return item.type != ItemType.Speical;
    }

    /// <summary>
    /// Uses one of the item and refreshes the bag: a miji is learned, a food or medicine gives its
    /// bonuses first, then its recoveries, its stats and its cures.
    /// </summary>
    protected virtual void UseItem(string id)
    {
        ItemBase item = DataBaseAccess.Instance.AllItems[id];
        if (item.type == ItemType.MiJi)
        {
            gd.LearnMiji(id);
            WarningMsgManager.Instance.ShowMsg("习得秘籍：《" + item.Name + "》", WarningColor.Gold);
        }
        else
        {
            // Every non-miji item that reaches here must be a SupplyInfo, or the cast throws.
            SupplyInfo s = (SupplyInfo)item;
            gd.ChangeMaxHealth(s.maxHealthBonus);
            gd.ChangeMaxHunger(s.maxhungerBonus);
            gd.ChangeMaxNeili(s.maxNeiliBonus);
            gd.ChangeMaxTili(s.maxTiliBonus);
            if (s.healthRecover != 0)
            {
                gd.ChangeHealth(s.healthRecover);
            }
            if (s.hungerRecover != 0)
            {
                gd.ChangeHunger(s.hungerRecover);
            }
            gd.ChangeNeili(s.neiliRecovery);
            gd.ChangeTili(s.tiliRecovery);
            foreach (StatAndStack stat in s.statAndStack)
            {
                // Stats are stored as ints and cast to StatType for GameData.
                gd.GetStat((StatType)stat.stat, stat.stack);
            }
            foreach (int stat in s.removeStat)
            {
                // RemoveStat is called only for stats the player has at the moment.
                if (gd.Stats.stats.ContainsKey((StatType)stat))
                {
                    gd.RemoveStat((StatType)stat);
                }
            }
            WarningMsgManager.Instance.ShowMsg("使用了 " + item.Name, WarningColor.white);
            // Four events, so each bar on screen redraws from the new values.
            SendEvent(EventCode.OnUpdateHealth);
            SendEvent(EventCode.OnUpdateHunger);
            SendEvent(EventCode.OnUpdateNeili);
            SendEvent(EventCode.OnUpdateTili);
        }
        // Runs for both branches, after the effects, so one copy is spent whatever the item type.
        gd.RemoveItem(id, 1);
        Sound.Instance.PlayEffect("点击物品", false);
        ShowItems();
    }

    /// <summary>
    /// The tooltip text of an item: name, description, then what a supply gives or what a miji
    /// does and costs.
    /// </summary>
    public static string GetDes(ItemBase item)
    {
        string des = item.Name + "\n" + item.description;
        if (item is SupplyInfo s)
        {
            // Effect drops zero values. Example: hungerRecover 20 with every other value 0 adds
            // one line, "饱腹 +20".
            des += Effect("饱腹", s.hungerRecover) + Effect("气血", s.healthRecover) + Effect("内力", s.neiliRecovery) + Effect("体力", s.tiliRecovery)
                + Effect("气血上限", s.maxHealthBonus) + Effect("饱腹上限", s.maxhungerBonus) + Effect("内力上限", s.maxNeiliBonus) + Effect("体力上限", s.maxTiliBonus);
            foreach (StatAndStack stat in s.statAndStack)
            {
                // Uses the stat's int value as an index into Const.allStatsName. Example: stat 5
                // with stack 2 takes the sixth name and ends with "2层".
                des += "\n获得" + Const.allStatsName[stat.stat] + "</size> " + stat.stack + "层";
            }
            foreach (int stat in s.removeStat)
            {
                des += "\n解除" + Const.allStatsName[stat] + "</size>";
            }
            if (s.availableInCombat)
            {
                des += "\n战斗中可用";
            }
        }
        else if (item is CardInfo c)
        {
            // Only one cost is shown: neili when it is above zero, otherwise tili. Example:
            // costNeiLi 0 and costTili 3 gives "体力 3".
            des += "\n" + c.cardAtrDes + "\n消耗" + (c.costNeiLi > 0 ? "内力 " + c.costNeiLi : "体力 " + c.costTili);
        }
        return des;
    }

    private static string Effect(string name, int value)
    {
        return value == 0 ? string.Empty : "\n" + name + " +" + value;
    }
}
