/*
 * Toggles the in-battle inventory window from a button. Init finds both children by name, passes
 * the shared battle info to the window, and shows the button with the window closed. A click opens
 * or hides the window depending on whether it is active. Reset hides both, so
 * ShowOrHideButton(true) is needed to bring the button back.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryPackInBattle : MonoBehaviour
{
    Button inventoryButton;
    InventoryWindowInBattle inventoryWindow;
    public void Init(SharedInfoInBattle _shareinfo)
    {
        inventoryButton = transform.Find("InventoryButton").GetComponent<Button>();
        inventoryWindow = transform.Find("InBattleInventoryWindow").GetComponent<InventoryWindowInBattle>();
        inventoryWindow.Init(_shareinfo);
        gameObject.SetActive(true);
        inventoryButton.gameObject.SetActive(true);
        inventoryWindow.gameObject.SetActive(false);
        inventoryButton.onClick.AddListener(OnClickButton);
    }

    public void ShowOrHideButton(bool isShow)
    {
        inventoryButton.gameObject.SetActive(isShow);
    }

    public void OnClickButton()
    {
        if (inventoryWindow.gameObject.activeSelf)
        {
            inventoryWindow.OnClickHide();
        }
        else
        {
            inventoryWindow.OpenWindow();
        }
    }

    public void Reset()
    {
        inventoryWindow.gameObject.SetActive(false);
        inventoryButton.gameObject.SetActive(false);
    }
}
