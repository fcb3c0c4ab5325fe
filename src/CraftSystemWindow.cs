/*
 * Runs the crafting window, which has two tabs. Tab 0 lists blueprints to preview in the item
 * panel. Tab 1 lists inventory items that the player picks, up to three, as crafting ingredients.
 * The triedItems list is handed to the item panel and the inventory panel by reference, so all
 * three share one list. That is why the list is only cleared and never replaced.
 * itemIndexInInventory runs parallel to triedItems: entry i holds the inventory slot of
 * triedItems[i]. Callbacks from the child panels carry clicks, removals and successful crafts back
 * here.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CraftSystemWindow : WindowBase
{
    [SerializeField]
    private Button[] tagButtons;
    private ItemPack_CraftSytem itemPack;
    private BluePrintPack_CraftSystem bluePrintPack;
    private InventoryPack_CraftSystem inventoryPack;

    /// <summary>
    /// Negative sentinel meaning no tab is chosen yet. It lets the first OnClickTag(0) run and
    /// skips resetting a previous tab's sprite.
    /// </summary>
    private int chosenTag = -5;
    private List<string> triedItems = new List<string>();
    private List<int> itemIndexInInventory = new List<int>();
    public override void Init()
    {
        base.Init();
        itemPack = base.GetComponentInChildren<ItemPack_CraftSytem>(true);
        bluePrintPack = base.GetComponentInChildren<BluePrintPack_CraftSystem>(true);
        inventoryPack = base.GetComponentInChildren<InventoryPack_CraftSystem>(true);
        tagButtons[0].onClick.AddListener(() => { OnClickTag(0); });
        tagButtons[1].onClick.AddListener(() => { OnClickTag(1); });

        bluePrintPack.OnClickItemAct = this.OnClickBluePrint;
        //背包里面不会重复物品....
        bluePrintPack.Init();

        //物品展示栏部分
        itemPack.Init();
        itemPack.OnCraftingItem = this.SuccessfullyCrafting;
        itemPack.triedItems = this.triedItems;
        itemPack.OnRemoveItem = this.RemoveItems;

        //背包部分
        inventoryPack.Init();
        inventoryPack.OnClickItemAct = this.AddTriedItem;
        inventoryPack.triedItems = this.triedItems;
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        InitPanel();
    }

    /// <summary>
    /// 初始化物品显示栏到左栏图纸
    /// </summary>
    public void InitPanel()
    {
        // Both panels are reset here because OnClickTag(0) returns early when tab 0 is already
        // chosen, as it is on every reopen after the first.
        itemPack.InitPanel();
        bluePrintPack.InitPanel();
        triedItems.Clear();
        itemIndexInInventory.Clear();
        OnClickTag(0);
    }
    /// <summary>
    ///  点击了标签
    /// </summary>
    private void OnClickTag(int index)
    {
        if (index == chosenTag)
            return;
        if (chosenTag >= 0)
            tagButtons[chosenTag].GetComponent<Image>().sprite = SpriteManager.Instance.tagSprite[0];
        tagButtons[index].GetComponent<Image>().sprite = SpriteManager.Instance.tagSprite[1];
        chosenTag = index;
        if (index == 0)
        {
            OpenBluePrintPack();
            inventoryPack.gameObject.SetActive(false);
        }
        else
        {
            OpenInventoryPack();
            bluePrintPack.gameObject.SetActive(false);
        }
        itemPack.InitPanel();
        Sound.Instance.PlayEffect("点选标签");
    }
    /// <summary>
    /// 展示被点击了的图纸
    /// </summary>
    /// <param name="ID"></param>
    private void OnClickBluePrint(string ID)
    {
        itemPack.ShowBluePrintItem(ID);
    }

    /// <summary>
    /// Switching tabs empties the ingredient selection, so picks never carry over between views.
    /// </summary>
    private void OpenBluePrintPack()
    {
        //清空试验台
        this.triedItems.Clear();
        itemIndexInInventory.Clear();
        bluePrintPack.gameObject.SetActive(true);
        bluePrintPack.InitPanel();
    }

    private void OpenInventoryPack()
    {
        triedItems.Clear();
        itemIndexInInventory.Clear();
        inventoryPack.gameObject.SetActive(true);
        inventoryPack.InitPanel();
    }

    /// <summary>
    /// 成功合成一个物品了
    /// </summary>
    private void SuccessfullyCrafting()
    {
        //底下这个刷新函数也会刷新合成栏与具体数据....
        triedItems.Clear();
        itemIndexInInventory.Clear();
        // The inventory panel is refreshed only while its tab is shown. A craft from the blueprint
        // tab just clears the selection.
        if (inventoryPack.gameObject.activeSelf)
        {
            inventoryPack.OnCombineButton();
        }
    }
    /// <summary>
    /// Toggles an inventory item in or out of the selection. Removal drops the first matching ID
    /// and the first matching inventory index. Once three items are selected, further additions are
    /// ignored.
    /// </summary>
    private void AddTriedItem(string itemID, int index)
    {
        if (triedItems.Contains(itemID))
        {
            triedItems.Remove(itemID);
            inventoryPack.ChangeFrameviaIndexOfOwnedIndex(index, false);
            itemIndexInInventory.Remove(index);
        }
        else
        {
            if (triedItems.Count >= 3)
            {
                return;
            }
            triedItems.Add(itemID);
            inventoryPack.ChangeFrameviaIndexOfOwnedIndex(index, true);
            itemIndexInInventory.Add(index);
        }
        itemPack.RefreshShowedItem();
        // Combining needs at least two ingredients, so the item panel's button is enabled only at
        // a count of 2 or 3.
        if (triedItems.Count <= 1)
        {
            itemPack.SetButtonActive(false);
        }
        else
        {
            itemPack.SetButtonActive(true);
        }
    }

    /// <summary>
    /// Removes by position in the selection, not by ID. The parallel index list gives back which
    /// inventory frame to un-highlight.
    /// </summary>
    private void RemoveItems(int index)
    {
        triedItems.RemoveAt(index);
        int inventoryIndex = itemIndexInInventory[index];
        itemIndexInInventory.RemoveAt(index);
        inventoryPack.ChangeFrameviaIndexOfOwnedIndex(inventoryIndex, false);

    }
}
