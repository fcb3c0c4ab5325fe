/*
 * A side panel for crafting. A recipe chosen in the blueprint list goes to ShowBluePrintItem,
 * which lays out its materials and covers those owned too few times. It enables crafting only if
 * none are missing. Otherwise the craft button searches every food recipe, then every medicine
 * recipe, for one whose materials match the items in triedItems, a list this class reads but never
 * fills. A success records the recipe, grants one item, removes one of each listed material and
 * calls OnCraftingItem; a failure flashes a cross. Init must run before the other methods.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ItemPack_CraftSytem : MonoBehaviour
{
    //CraftSystem 侧边打开的揉合界面

    public Image targetItemImage;
    // 显示合成物品Image
    public Image targetBackGround;
    // 显示合成物品的背景颜色

    public Text targetName;
    // 显示合成物品的名字

    public Image[] images;
    // 合成使用的物品
    public Image[] imageCover;
    // 使用障碍物
    public Image[] backGroundImage;
    // 物品背景颜色
    public Text[] itemNames;    
    // 物品显示名字
    public Button craftingButton;
    // 点击合成按钮
    public Text craftingButtonText;
    // 合成按钮的文本

    // 获取一些数据
    GameData gameData;
    DataBaseAccess dataBase;

    // 当前选中的蓝图
    SupplyInfo targetItem;

    // 合成完成时的回调
    public System.Action OnCraftingItem;

    /// <summary>
    /// Invoked with the clicked slot index just before RefreshShowedItem redraws from triedItems,
    /// so any change the handler makes to that list shows at once.
    /// </summary>
    public System.Action<int> OnRemoveItem;


    public List<string> triedItems;
    Text desText;
    // 是否有效组合
    bool isCorrectCombination = true;
    /// <summary>
    /// The running cross flash is kept so a new flash can stop it.
    /// </summary>
    Coroutine crossCoroutine;


    public void Init()
    {
        gameData = GameManager.Instance.GameData;
        dataBase = DataBaseAccess.Instance;
        // Passing true finds the Text even while DesPanel's children are inactive.
        desText = transform.Find("DesPanel").GetComponentInChildren<Text>(true);
        craftingButton.onClick.AddListener(OnClickCraftingButton);
        // k copies i so each material button reports its own slot.
        for (int i = 0; i < images.Length; i++) { int k = i; images[i].GetComponent<Button>().onClick.AddListener(() => OnClickItem(k)); }
    }
    

    public void InitPanel()
    {
        //> 初始化各个元素
        ClearCraftingItems();
        ClearTargetItem();
        // Clearing the flag sends a craft click that comes before any recipe is chosen to the
        // tried-items search instead of crafting with no target.
        isCorrectCombination = false;
    }


    public void ShowBluePrintItem(string id)
    {
        // 选中蓝图，展示对应的配方

        // 首先清空显示
        ClearTargetItem();
        // 先找到对应的食物
        targetItem = dataBase.GetSupply(id);
        // 刷新显示的信息
        desText.text = targetItem.description;
        // 计数
        int index = 0;
        // Becomes false as soon as any material is owned fewer times than the recipe lists it.
        bool isCorrect = true;
        foreach(var itemId in targetItem.craftingMat)
        {
            // Materials fill slots in list order, one per slot, so a recipe can have no more
            // materials than there are slots.
            images[index].sprite = SpriteManager.Instance.GetItemIconImage(itemId);
            images[index].color = backGroundImage[index].color = StaticData.Alpha0Color;
            images[index].DOFade(1, 0.5f);
            backGroundImage[index].DOFade(1, 0.5f);
            // Duplicates are counted: if a recipe lists an id twice and one is owned, 1 < 2 marks
            // both slots as missing.
            if (gameData.OwnedItems.GetValueOrDefault(itemId) < targetItem.craftingMat.FindAll(m => m == itemId).Count)
            {
                isCorrect = false;
                if(!imageCover[index].gameObject.activeSelf)
                {
                    imageCover[index].gameObject.SetActive(true);
                }
                // A missing material's cover fades up to 0.4 alpha over the slot.
                imageCover[index].DOFade(0.4f, 0.5f);
            }
            else
            {
                if(imageCover[index].gameObject.activeSelf)
                {
                    imageCover[index].gameObject.SetActive(false);
                }
                // An owned material's cover returns to transparent red, so a later fade starts
                // from zero.
                imageCover[index].color = StaticData.Alpha0Color_Red;
            }
            // 更新显示的名称
            ItemBase tempItem = dataBase.GetSupply(itemId);
            backGroundImage[index].sprite = SpriteManager.Instance.GetItemLevelBGColor(tempItem.itemLevel);
            itemNames[index].text = tempItem.Name;
            

            index++;

            

        }
        // 把剩余的槽都置空
        for (int i = index; i < 3; i++)
        {
            // The slots after the recipe's materials are blanked; a two-material recipe clears
            // only slot 2.
            images[i].sprite = SpriteManager.Instance.Blank;
            backGroundImage[i].sprite = SpriteManager.Instance.Blank;
            itemNames[i].text = string.Empty;
            if (imageCover[i].gameObject.activeSelf)
            {
                imageCover[i].gameObject.SetActive(false);
            }
        }
        
        // 判断合成材料是否完备
        if (isCorrect)
        {
            craftingButtonText.DOFade(1, 0.5f);
            isCorrectCombination = true;
            craftingButton.interactable = true;
        }
        else
        {
            craftingButtonText.DOFade(0.5f, 0.5f);
            isCorrectCombination = false;
            craftingButton.interactable = false;
        }
    }

    public void SetButtonActive(bool isActive)
    {
        // 改变合成按钮的状态
        craftingButton.interactable = isActive;
        // Half opacity makes the label look disabled while the button is not interactable.
        craftingButtonText.DOFade(isActive ? 1 : 0.5f, 0.5f);
    }

    

    public void OnClickCraftingButton()
    {
        // 按下合成按钮，检查是否是正确的合成方式
        if (isCorrectCombination)
        {
            // A fully owned recipe that is on display is crafted directly, and triedItems is not
            // consulted.
            SuccesfullyCraftingItem();
            return;
        }

        // 尝试合成逻辑
        if(triedItems.Count <= 1)
        {
            // With fewer than two tried items the search never runs.
            return;
        }
        
        // 以下是遍历逻辑，找任何可以组合出来的物品
        foreach(var food in dataBase.AllFood)
        {
            List<string> temp = new List<string>();
            foreach(var id in food.Value.craftingMat)
            {
                temp.Add(id);
            }
            // A recipe with fewer materials than tried items cannot use them all, so it is
            // skipped.
            if(triedItems.Count > temp.Count)
            {
                continue;
            }
            // 删掉temp中有的triedItems
            foreach(var item in triedItems)
            {
                if(temp.Contains(item))
                {
                    // Remove drops one match at a time. Example: recipe [a,a,b] with tried [a,b]
                    // leaves [a], so it does not match, while tried [a,a,b] leaves the list empty.
                    temp.Remove(item);
                }
            }
            // Together with the count check above, an empty list means the tried items and the
            // recipe's materials match exactly, in any order. The first matching food wins, and
            // medicines are searched only if no food matched.
            if(temp.Count == 0)
            {
                // The match becomes targetItem, so SuccesfullyCraftingItem crafts this recipe.
                targetItem = food.Value;
                SuccesfullyCraftingItem();
                return;
            }
        }

        foreach(var medi in dataBase.AllMedis)
        {
            List<string> temp = new List<string>();
            foreach(var id in medi.Value.craftingMat)
            {
                temp.Add(id);
            }
            if(triedItems.Count > temp.Count)
            {
                continue;
            }
            foreach(var item in triedItems)
            {
                if(temp.Contains(item))
                {
                    temp.Remove(item);
                }
            }
            if(temp.Count == 0)
            {
                targetItem = medi.Value;
                SuccesfullyCraftingItem();
                return;
            }
        }
        


        // 不正确就播放定时动画
        if(!isCorrectCombination)
        {
            // The running flash is stopped, so rapid clicks restart the cross instead of cutting
            // it short.
            if (crossCoroutine != null)
            {
                // Stopping the old flash lets rapid clicks restart the cross without a stale
                // coroutine blanking it early.
                StopCoroutine(crossCoroutine);
            }
            crossCoroutine = StartCoroutine(ShowIncorrectCombination());
        }
        
    }

    public void OnClickItem(int index)
    {
        // 点击材料，去除合成项
        if(triedItems.Count <= index)
        {
            // Clicks on slots that hold no tried item are ignored.
            return;
        }
        // 去掉当前显示的Item
        
        // 释放图片并且置空
        OnRemoveItem.Invoke(index);
        RefreshShowedItem();
        
        // 如果个数不足两个，按钮没法用了
        if(triedItems.Count <= 1)
        {
            // Crafting from tried items needs at least two of them, matching the check in
            // OnClickCraftingButton.
            SetButtonActive(false);
        }
        else{
            SetButtonActive(true);
        }

    }


    IEnumerator ShowIncorrectCombination()
    {
        // 显示错误的合成方式
        targetItemImage.sprite = SpriteManager.Instance.Crossing;
        // The cross shows for half a second before the target image is cleared.
        yield return new WaitForSeconds(0.5f);
        targetItemImage.sprite = SpriteManager.Instance.Blank;
    }

    public void SuccesfullyCraftingItem()
    {
        // 成功合成物品的逻辑

        // 在图鉴中添加配方
        gameData.AddRecipe(targetItem.ID);
        
        // StartCoroutine runs up to its first yield at once, so the result sprite and name are
        // read from targetItem before it is set to null below.
        StartCoroutine(ShowSuccesfulCombination());
        craftingButtonText.DOFade(0.5f, 0.5f);

        // 合成按钮的交互性置为假
        craftingButton.interactable = false;
        // The crafted item is granted before the materials are removed.
        gameData.GetItem(targetItem.ID, 1, true);
        // 弹出提示
        WarningMsgManager.Instance.ShowMsg("获得物品： " + targetItem.Name, WarningColor.white);

        // 去除物品栏中所有的在合成栏中的物品
        foreach(var item in targetItem.craftingMat)
        {
            // One of each listed material is taken, so a recipe listing the same id twice removes
            // two, which the recipe's check made sure are owned.
            gameData.RemoveItem(item, 1);
        }

        // The slots are cleared but triedItems is left as it is; OnCraftingItem lets the owner
        // refresh the inventory.
        ClearCraftingItems();
        targetItem = null;
        // Without a shown recipe the next click goes back to the tried-items search.
        isCorrectCombination = false;

        // 通知前端正在发生结算，要去动态刷新物品栏
        OnCraftingItem();


    }

    IEnumerator ShowSuccesfulCombination()
    {
        // 显示成功的组合效果
        targetItemImage.sprite = SpriteManager.Instance.GetItemIconImage(targetItem.ID);
        // The result shows with its level background for 1.5 seconds, then all three elements are
        // blanked.
        targetBackGround.sprite = SpriteManager.Instance.GetItemLevelBGColor(targetItem.itemLevel);
        targetName.text = targetItem.Name;
        yield return new WaitForSeconds(1.5f);
        targetName.text = string.Empty;
        targetBackGround.sprite = targetItemImage.sprite = SpriteManager.Instance.Blank;
    }

    public void RefreshShowedItem()
    {
        // 刷新显示结果
        for(int i = 0; i < 3; i++)
        {
            // Tried items fill slots in list order; slots beyond the list are blanked.
            if(i < triedItems.Count)
            {
                images[i].sprite = SpriteManager.Instance.GetItemIconImage(triedItems[i]);
                images[i].color = backGroundImage[i].color = StaticData.Alpha0Color;
                images[i].DOFade(1, 0.5f);
                backGroundImage[i].DOFade(1, 0.5f);

                if(imageCover[i].gameObject.activeSelf )
                {
                    imageCover[i].gameObject.SetActive(false);
                }
                // Tried items are owned by definition, so each cover is hidden and reset to
                // transparent red.
                imageCover[i].color = StaticData.Alpha0Color_Red;


                ItemBase tempItem = dataBase.GetSupply(triedItems[i]);
                backGroundImage[i].sprite = SpriteManager.Instance.GetItemLevelBGColor(tempItem.itemLevel);
                itemNames[i].text = tempItem.Name;
            }
            else
            {
                images[i].sprite = backGroundImage[i].sprite = SpriteManager.Instance.Blank;
                itemNames[i].text = string.Empty;
                if(imageCover[i].gameObject.activeSelf)
                {
                    imageCover[i].gameObject.SetActive(false);
                }
            }
        }
    }
    

    void ClearCraftingItems()
    {
        // 清空合成系统界面
        foreach(var cover in imageCover)
        {
            if(cover.gameObject.activeSelf)
            {
                cover.gameObject.SetActive(false);
            }
            cover.color = StaticData.Alpha0Color_Red;
        }

        foreach(var item in images)
        {
            item.sprite = SpriteManager.Instance.Blank;
        }

        // 置空图鉴名
        foreach(var item in itemNames)
        {
            item.text = string.Empty;
        }

        foreach(var item in backGroundImage)
        {
            item.sprite = SpriteManager.Instance.Blank;
        }
        
        // Clearing the description stops text from the last recipe staying on screen with empty
        // slots.
        desText.text = string.Empty;
        

    }

    void ClearTargetItem()
    {
        // 清空smallWindow物品背景
        targetBackGround.sprite = targetItemImage.sprite = SpriteManager.Instance.Blank;
        // 清空smallWindow名字
        targetName.text = string.Empty;
        // 置空
        targetItem = null;
    }


}
