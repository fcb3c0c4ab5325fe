/*
 * Runs a shop window with five slots filled by weighted random draws from allPossibleItems. The
 * stock is re-rolled only when the game day differs from the day last stocked. Selecting a slot
 * shows its description and enables the buy button. Buying deducts the price, notifies money
 * listeners and adds one unit to the player's items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShopWindowBase : WindowBase
{
    public GameObject itemPrefab;

    /// <summary>
    /// Maps each supply to its draw weight. The base class leaves it empty, so a subclass must fill
    /// it in InitPossibleItem with at least five distinct IDs.
    /// </summary>
    protected Dictionary<SupplyInfo, int> allPossibleItems;

    private ItemInMarket[] items;
    private ItemInMarket currentChosenSlot;
    private Button purChaseButton;
    private Text desText;
    //初始的展示槽位数
    private int initItemSlotsNumber = 5;
    /// <summary>
    /// Day sentinel that differs from any real day, so the first OpenWindow always stocks the
    /// shelves.
    /// </summary>
    private int lastDay = -5;

    public override void Init()
    {
        base.Init();
        items = new ItemInMarket[initItemSlotsNumber];
        Transform itemPack = base.transform.Find("ItemPack");
        desText = base.transform.Find("DesPack/Text").GetComponent<Text>();
        for (int i = 0; i < initItemSlotsNumber; i++)
        {
            GameObject go = Instantiate(itemPrefab);
            go.transform.SetParent(itemPack);
            go.transform.localScale = Vector2.one;
            this.items[i] = go.GetComponent<ItemInMarket>();
            this.items[i].Initialization();
            this.items[i].OnClickThisButton = this.OnChooseTheItem;
        }
        purChaseButton = base.transform.Find("BuyButton").GetComponent<Button>();
        purChaseButton.onClick.AddListener(this.OnClickBuyButton);
        InitPossibleItem();
    }
    public virtual void InitPossibleItem()
    {
        allPossibleItems = new Dictionary<SupplyInfo, int>();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        GameData gameData = GameManager.Instance.GameData;
        for (int i = 0; i < this.initItemSlotsNumber; i++)
        {
            this.items[i].UnChooseItem();
        }
        this.currentChosenSlot = null;
        this.purChaseButton.interactable = false;
        //动态变化物品池
        if (lastDay != gameData.CurrentDay)
        {
            lastDay = gameData.CurrentDay;
            ShowItems();
        }
        desText.text = " ";
    }
    public virtual void ShowItems()
    {
        //做一个全部物品池的副本
        Dictionary<string, int> randomPool = new Dictionary<string, int>();
        foreach (var entry in allPossibleItems)
        {
            randomPool.Add(entry.Key.ID, entry.Value);
        }
        for (int i = 0; i < this.initItemSlotsNumber; i++)
        {
            // Each drawn ID is removed from the copy, so one restock never shows the same item
            // twice. The real pool is left unchanged for the next day.
            string tmpID = StaticData.PickItemByWeight(randomPool);
            randomPool.Remove(tmpID);
            this.items[i].Show(DataBaseAccess.Instance.GetSupply(tmpID));

        }
    }

    private void OnChooseTheItem(ItemInMarket item)
    {
        //如果选中的和以选中的是同一个
        if (currentChosenSlot == item)
        {
            // Ignoring a repeat click keeps the current selection and its description.
            return;
        }
        if (currentChosenSlot != null)
        {
            currentChosenSlot.UnChooseItem();
            desText.text = " ";
        }
        currentChosenSlot = item;
        purChaseButton.interactable = true;
        desText.text = currentChosenSlot.GetDes();
    }

    /// <summary>
    /// 点击购买按钮
    /// </summary>
    private void OnClickBuyButton()
    {
        // The buy button is only enabled after a slot is chosen, so currentChosenSlot is set here.
        // The slot stays stocked after a purchase, so the same item can be bought again.
        SupplyInfo item = currentChosenSlot.thisItem;
        if (gd.Money < item.price)
        {
            //弹出购物不足的提示
            WarningMsgManager.Instance.ShowMsg("金钱不足", WarningColor.Red);
            return;
        }
        gd.ChangeMoney(-item.price);
        SendEvent(EventCode.OnUpdateMoney);
        //添加物品...到背包栏
        gd.GetItem(item.ID, 1, true);
        WarningMsgManager.Instance.ShowMsg("获得物品： " + item.Name, WarningColor.white);
        Sound.Instance.PlayEffect("购买物品");
    }
}
