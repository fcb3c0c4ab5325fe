/*
 * Lists the player's acquired recipes as pages of text buttons, optionally narrowed to recipes
 * whose materials are all held, and reports the clicked recipe id through OnClickItemAct. Init
 * must run first to collect the slot buttons and wire the page and toggle handlers. InitPanel then
 * resets the page, the selection and the filter. ShowAllItem rebuilds availableBP and ShowedBp
 * from ownedBP on every refresh, page turn or toggle change. It restores the yellow highlight only
 * when the selected slot's page is the one on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BluePrintPack_CraftSystem : MonoBehaviour
{
    private Button[] itemButtons;
    private int currentPage;
    public Button downButton, upButton;
    private int itemsPerPage;
    public System.Action<string> OnClickItemAct;

    public List<string> ShowedBp;
    public List<string> availableBP;
    public List<string> ownedBP;
    DataBaseAccess dataBase;

    public Toggle onlyUsableToggle;
    bool istoggleOn = false;

    /// <summary>
    /// -5 marks no selection; chosenSlot is a slot on ChosenPage, not an index into the recipe list.
    /// </summary>
    private int chosenSlot = -5;
    private int ChosenPage = -5;
    Color textOriginalColor = new Color(0.196f, 0.196f, 0.196f);

    public void Init()
    {
        // 初始化得到显示表的引用
        Transform itemParent = transform.Find("BluePrintList/List");
        // The page size is the number of child buttons under List, so the slot count in the scene
        // sets how many recipes fit on a page.
        itemsPerPage = itemParent.childCount;
        // 赋值bp显示list
        itemButtons = new Button[itemsPerPage];
        for (int i = 0; i < itemsPerPage; i++)
        {
            itemButtons[i] = itemParent.GetChild(i).GetComponent<Button>();
            // A per-iteration copy, so each listener captures its own slot index instead of the
            // shared loop variable's final value.
            int tmpInt = i;

            itemButtons[i].onClick.AddListener(() => OnClickItem(tmpInt));
        }

        // ownedBP refers to the same list object as GameData, so recipes added to it appear on the
        // next refresh.
        ownedBP = GameManager.Instance.GameData.AcquiredRecipe;
        dataBase = DataBaseAccess.Instance;
        onlyUsableToggle.onValueChanged.AddListener(OnChangeToggle);
        ShowedBp = new List<string>();

        //上下页按钮的ACTION初始化
        downButton.onClick.AddListener(() => TurnPage(true));
        upButton.onClick.AddListener(() => TurnPage(false));


    }

    public void InitPanel()
    {
        // 初始化要使用的showedItem数据，会随着不同的条件变化
        currentPage = 0;
        // The old slot is un-highlighted before the indices are reset, because the button would
        // otherwise keep its yellow text.
        if (chosenSlot >= 0)
        {
            itemButtons[chosenSlot].GetComponent<Text>().color = textOriginalColor;
        }
        chosenSlot = ChosenPage = -5;

        ShowAllItem();
        // If the toggle was on, setting isOn fires onValueChanged, and OnChangeToggle(false)
        // refreshes the list again.
        onlyUsableToggle.isOn = false;
        istoggleOn = false;

    }


    void ShowAllItem()
    {
        availableBP = new List<string>();
        // 在页面刷新的时候刷新显示的列表
        foreach (var bp in ownedBP)
        {
            if (!istoggleOn)
            {
                availableBP.Add(bp);
            }
            else
            {
                if (CheckUsable(bp))
                {
                    availableBP.Add(bp);
                }
            }
        }


        ShowedBp.Clear();
        // 显示蓝图的内容，并在showedBP赋值
        for (int i = 0; i < itemsPerPage; i++)
        {
            // Example: with 6 slots per page, slot 2 on page 1 shows availableBP[8]; slots past
            // the list's end are hidden.
            if (i + currentPage * itemsPerPage < availableBP.Count)
            {
                if (!itemButtons[i].gameObject.activeSelf)
                {
                    itemButtons[i].gameObject.SetActive(true);
                }
                ItemBase temp = dataBase.AllItems[availableBP[i + currentPage * itemsPerPage]];
                itemButtons[i].GetComponent<Text>().text = temp.Name;
                // ShowedBp is filled in slot order, so OnClickItem can map a slot index straight
                // to its recipe id.
                ShowedBp.Add(temp.ID);

            }

            else
            {
                if (itemButtons[i].gameObject.activeSelf)
                {
                    itemButtons[i].gameObject.SetActive(false);
                }
            }
        }
        // 设置turnPage的交互状态
        SetTurnPageButtons();
        // 检查下选中的Item是否还在这一页，恢复原状是很重要的
        if (ChosenPage != currentPage)
        {
            // On another page the same slot index may hold a different recipe, so its text returns
            // to the normal colour.
            if (chosenSlot >= 0)
            {
                itemButtons[chosenSlot].GetComponent<Text>().color = textOriginalColor;

            }
        }
        else if (chosenSlot >= 0)
        {
            itemButtons[chosenSlot].GetComponent<Text>().color = Color.yellow;
        }
    }

    /// <summary>
    /// Only ownership is checked, not quantity; the item panel also checks how many are owned.
    /// </summary>
    bool CheckUsable(string recipeId)
    {
        SupplyInfo recipe = dataBase.GetSupply(recipeId);
        // Returns false at the first material missing from OwnedItems; a recipe with no materials
        // counts as usable.
        foreach (var id in recipe.craftingMat)
        {
            if (!GameManager.Instance.GameData.OwnedItems.ContainsKey(id))
            {
                return false;
            }
        }
        return true;
    }

    void OnClickItem(int index)
    {
        // 改变所选中物品文本颜色 
        if (ChosenPage == currentPage && chosenSlot >= 0)
        {
            // Only a highlight visible on this page is cleared; one on another page was already
            // reset when that page was drawn.
            itemButtons[chosenSlot].GetComponent<Text>().color = textOriginalColor;
        }
        itemButtons[index].GetComponent<Text>().color = Color.yellow;


        chosenSlot = index;
        ChosenPage = currentPage;
        // OnClickItemAct is invoked without a null check, so it must be assigned before any click.
        OnClickItemAct(ShowedBp[index]);
        Sound.Instance.PlayEffect("点击物品", false);
    }

    void SetTurnPageButtons()
    {
        // 显示上下页面的按钮
        if (currentPage == 0)
        {
            if (upButton.gameObject.activeSelf)
            {
                upButton.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!upButton.gameObject.activeSelf)
            {
                upButton.gameObject.SetActive(true);
            }
        }
        // Example: 13 recipes with 6 per page on page 1 gives 13 > 12, so the down button stays
        // visible.
        if (availableBP.Count > itemsPerPage * (currentPage + 1))
        {
            if (!downButton.gameObject.activeSelf)
            {
                downButton.gameObject.SetActive(true);
            }

        }
        else
        {
            if (downButton.gameObject.activeSelf)
            {
                downButton.gameObject.SetActive(false);
            }
        }
    }

    void TurnPage(bool isNextPage)
    {
        // The page changes without a bounds check; SetTurnPageButtons hides the button at each
        // end, which keeps the page in range.
        currentPage += isNextPage ? 1 : -1;
        ShowAllItem();
        Sound.Instance.PlayEffect("翻页", false);
    }

    public void OnChangeToggle(bool isOn)
    {
        if (ChosenPage == currentPage && chosenSlot >= 0)
        {
            itemButtons[chosenSlot].GetComponent<Text>().color = textOriginalColor;
        }
        // The selection is dropped because filtering can put a different recipe in the highlighted
        // slot.
        chosenSlot = -5;
        currentPage = 0;
        istoggleOn = isOn;
        ShowAllItem();
    }

}
