using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bag in battle: only owned supplies that are availableInCombat; each use costs a strategy
/// point and refreshes the battle's health bar and values. Closing it leaves the game mode alone.
/// </summary>
public class InventoryWindowInBattle : InventoryWindow
{
    private SharedInfoInBattle sharedInfoInBattle;

    public void Init(SharedInfoInBattle _shareinfo)
    {
        sharedInfoInBattle = _shareinfo;
        gd = GameManager.Instance.GameData;
        InitSlots();
        closeButton = transform.Find("Close").GetComponent<Button>();
        closeButton.onClick.AddListener(OnClickHide);
    }

    public new void OnClickHide()
    {
        Sound.Instance.PlayEffect("关闭窗口", false);
        gameObject.SetActive(false);
    }

    protected override bool IsShown(ItemBase item)
    {
        return item is SupplyInfo supply && supply.availableInCombat;
    }

    protected override bool IsUsable(ItemBase item)
    {
        return true;
    }

    protected override void UseItem(string id)
    {
        if (sharedInfoInBattle.strPoint <= 0)
        {
            WarningMsgManager.Instance.ShowMsg("策略点不足", WarningColor.Red);
            return;
        }
        base.UseItem(id);
        SendEvent(EventCode.ChangeStrPointInBattle, -1);
        SendEvent(EventCode.UseTiliInBattle, 0);
        SendEvent(EventCode.UseNeliInBattle, 0);
        SendEvent(EventCode.ChangeHealthBar, new HealthBarChangeArgs { isPlayer = true, currentHealth = gd.Health, maxHealth = gd.MaxHealth });
    }
}
