/*
 * Shows the player's owned medicines and food as pages of icon slots with counts. A click passes
 * the item's id and its index in the full owned list to OnClickItemAct. Init gathers the slots,
 * including inactive ones, and wires the page buttons. InitPanel and OnCombineButton rebuild the
 * owned list from GameData and return to page one. Items in triedItems get the chosen frame
 * whenever a page is drawn. ChangeFrameviaIndexOfOwnedIndex lets another panel re-frame an item
 * only while its page is visible.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InventoryPack_CraftSystem : MonoBehaviour
{
    private EventTriggerScriptable[] allItemButtons;

    private Image[] allItemImages;
    private Text[] itemNumbers;

    List<int> clickedIndex;


    public Button rightButton, leftButton;

    public Text pageNumText;

    private int currentPage;

    GameData gameData;

    /// <summary>
    /// The page size is fixed rather than read from the scene, and ShowAllItem indexes slots 0 to
    /// 14, so List must hold at least that many slots.
    /// </summary>
    private int itemsPerPage = 15;

    private Color grayColor = new Color(0.5f, 0.5f, 0.5f, 1);

    /// <summary>
    /// The list holds every item from the current page's start to the end of the owned list, not
    /// just one page; only the first 15 are drawn.
    /// </summary>
    List<string> itemsOnSlots = new List<string>();

    public System.Action<string, int> OnClickItemAct;

    List<string> allOwnedItems = new List<string>();

    public List<string> triedItems = new List<string>();

    public void Init()
    {
        // Passing true includes inactive children, so hidden slots are still wired and indexed.
        allItemButtons = transform.Find("List").GetComponentsInChildren<EventTriggerScriptable>(true);
        allItemImages = new Image[allItemButtons.Length];
        itemNumbers = new Text[allItemButtons.Length];


        for (int i = 0; i < allItemButtons.Length; i++)
        {
            int tempInt = i;
            allItemButtons[i].SetClickAction(() => ClickOnItem(tempInt));
            allItemImages[i] = allItemButtons[i].transform.Find("ItemImage").GetComponent<Image>();
            itemNumbers[i] = allItemButtons[i].transform.Find("Number").GetComponent<Text>();
        }

        rightButton.onClick.AddListener(() => TurnPage(true));
        leftButton.onClick.AddListener(() => TurnPage(false));

        gameData = GameManager.Instance.GameData;

    }

    void RefreshOwnedItems()
    {
        allOwnedItems.Clear();

        // Medicines come first and food after, so an owned index stays valid only until the next
        // RefreshOwnedItems.
        foreach (var medi in GameManager.Instance.GameData.OwnedMedi)
        {
            allOwnedItems.Add(medi.Key);
        }
        foreach (var food in GameManager.Instance.GameData.OwnedFood)
        {
            allOwnedItems.Add(food.Key);
        }
    }

    public void InitPanel()
    {
        RefreshOwnedItems();
        currentPage = 0;
        ShowAllItem();
    }

    void SetTurnPageButtons()
    {
        if (currentPage == 0)
        {
            if (leftButton.gameObject.activeSelf)
            {
                leftButton.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!leftButton.gameObject.activeSelf)
            {
                leftButton.gameObject.SetActive(true);
            }
        }
        if (allOwnedItems.Count > itemsPerPage * (currentPage + 1))
        {
            if (!rightButton.gameObject.activeSelf)
            {
                rightButton.gameObject.SetActive(true);
            }

        }
        else
        {
            if (rightButton.gameObject.activeSelf)
            {
                rightButton.gameObject.SetActive(false);
            }
        }
    }

    void TurnPage(bool isNextPage)
    {
        currentPage += isNextPage ? 1 : -1;
        ShowAllItem();
        Sound.Instance.PlayEffect("翻页", false);
    }

    void ClickOnItem(int index)
    {
        // 由于没有选中生厂系统的界面，这里也使用事件来触发
        // 目前使用了两个通道，一个是物品的名字，一个是itemIndex表中在第几位
        if (index + itemsPerPage * currentPage >= allOwnedItems.Count)
        {
            // Clicks on the empty trailing slots of the last page do nothing.
            return;
        }

        
        // Example: slot 3 on page 2 (currentPage 1) sends allOwnedItems[18] and the index 18.
        OnClickItemAct(allOwnedItems[index + itemsPerPage * currentPage], index + itemsPerPage * currentPage);
        Sound.Instance.PlayEffect("点击物品", false);


    }


    public void ChangeFrame(int index, bool isChosen)
    {
        // index即为当前页的slot
        allItemButtons[index].GetComponent<Image>().
        sprite = SpriteManager.Instance.itemFrameIamges[isChosen ? 1 : 0];
    }

    public void ChangeFrameviaIndexOfOwnedIndex(int index, bool isChosen)
    {
        // indexOfMedi是当前item在allOwnedItem的位置，这里改为index
        if(index >= itemsPerPage * currentPage
            && index < (currentPage + 1) * itemsPerPage)
        {
            // Below 15 the owned index is already a slot number on page 0; otherwise the modulo
            // maps it, so 17 on page 1 becomes slot 2.
            if(index < itemsPerPage)
            {
                ChangeFrame(index, isChosen);
                return;
            }
            
            ChangeFrame(index % itemsPerPage, isChosen);
        }
    }

    void ShowAllItem()
    {
        itemsOnSlots.Clear();
        // 显示当前界面的物品
        for(int i = currentPage * itemsPerPage; i < allOwnedItems.Count; i++)
        {
            itemsOnSlots.Add(allOwnedItems[i]);
        }

        for(int i = 0; i < itemsPerPage; i++)
        {
            if(i < itemsOnSlots.Count)
            {
                // 有物品，防止没动画行为

                allItemImages[i].sprite = SpriteManager.Instance.GetItemIconImage(itemsOnSlots[i]);
                // The icon starts fully transparent and fades in over half a second, so each
                // redraw animates.
                allItemImages[i].color = StaticData.Alpha0Color;
                // 显示物品数量
                allItemImages[i].DOFade(1, 0.5f);
                int num = gameData.OwnedItems[itemsOnSlots[i]];
                // A count of one shows no number; other counts fade in like the icon.
                if(num == 1)
                {
                    itemNumbers[i].text = string.Empty;
                }
                else
                {
                    itemNumbers[i].text = num.ToString();
                    itemNumbers[i].color = StaticData.Alpha0Color;
                    itemNumbers[i].DOFade(1, 0.5f);
                }
                // 加上framework
                if(triedItems.Contains(itemsOnSlots[i]))
                {
                    ChangeFrame(i, true);
                }
                else
                {
                    ChangeFrame(i, false);
                }
                
            }
            else
            {
                // 第i个slot没有物品
                itemNumbers[i].text = string.Empty;
                allItemImages[i].sprite = SpriteManager.Instance.Blank;
                // Empty slots always get the unchosen frame, so a frame from a previous page does
                // not linger.
                ChangeFrame(i, false);
            }
        }
        // The label is one-based, so page index 0 reads as page 1.
        pageNumText.text = $"第{currentPage + 1}页";

        SetTurnPageButtons();
    }

    public void OnCombineButton()
    {
        // 教程中，合成的全部是初始物品，合成后重刷新
        RefreshOwnedItems();

        // The owned list may have shrunk after crafting, so the view returns to page one instead
        // of keeping a page that may now be empty.
        currentPage = 0;
        ShowAllItem();
    }

}
