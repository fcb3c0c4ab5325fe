/*
 * One shop button. Initialization must run once to cache the child parts and hook the click. Show
 * fills the button from a SupplyInfo. A click lights the Chosen mark and passes this slot to
 * OnClickThisButton; clearing the marks on other slots is left to the shop through UnChooseItem.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of a shop: shows a supply with its price, marks itself when clicked and tells the shop
/// through OnClickThisButton.
/// </summary>
public class ItemInMarket : MonoBehaviour
{
    public SupplyInfo thisItem;
    public Action<ItemInMarket> OnClickThisButton;

    private Image icon;
    private Image levelBg;
    private Text nameText;
    private Text priceText;
    private GameObject chosenMark;

    public void Initialization()
    {
        icon = transform.Find("Icon").GetComponent<Image>();
        levelBg = GetComponent<Image>();
        nameText = transform.Find("Name").GetComponent<Text>();
        priceText = transform.Find("Price").GetComponent<Text>();
        chosenMark = transform.Find("Chosen").gameObject;
        GetComponent<Button>().onClick.AddListener(OnClick);
        // Each slot starts unmarked.
        UnChooseItem();
    }

    public void Show(SupplyInfo item)
    {
        thisItem = item;
        gameObject.name = item.ID;
        icon.sprite = SpriteManager.Instance.GetItemIconImage(item.ID);
        levelBg.sprite = SpriteManager.Instance.GetItemLevelBGColor(item.itemLevel);
        nameText.text = item.Name;
        // Example: a price of 30 shows "30文".
        priceText.text = item.price + "文";
    }

    public void UnChooseItem()
    {
        chosenMark.SetActive(false);
    }

    public string GetDes()
    {
        // Reuses the bag's tooltip text and adds a price line, so shop and bag describe items the
        // same way.
        return InventoryWindow.GetDes(thisItem) + "\n价格： " + thisItem.price + "文";
    }

    private void OnClick()
    {
        chosenMark.SetActive(true);
        Sound.Instance.PlayEffect("点击物品", false);
        // The shop must set OnClickThisButton before the first click.
        OnClickThisButton(this);
    }
}
