/*
 * Holds the enemy's three cards for a turn. InitPanel_BasePace seats each card in its slot and
 * records it. ClearCards empties one slot and can send its card back to the pool.
 * PlayerCardHolderInBattle reads FilledCards by slot index, so enemy slot i faces player slot i.
 */
using UnityEngine;

/// <summary>
/// 敌人的三个出招位：每回合摆上三张基础牌，按位与玩家的牌对拼。
/// </summary>
public class EnemyCardHolderInBattle : MonoBase
{
    [SerializeField] Transform[] slots;

    SingleBaseCard[] filledCards = new SingleBaseCard[3];

    /// <summary>
    /// 出招位上的牌（同一个数组，清位后对应项为null）
    /// </summary>
    public SingleBaseCard[] FilledCards => filledCards;

    public void Init(SharedInfoInBattle _shareinfo)
    {
        base.Init();
    }

    public void InitPanel_BasePace(SingleBaseCard[] cards)
    {
        // The loop runs over slots, so cards must hold at least one card per slot.
        for (int i = 0; i < slots.Length; i++)
        {
            filledCards[i] = cards[i];
            cards[i].transform.SetParent(slots[i]);
            // Zero local position and unit scale seat the card at the slot's centre at normal
            // size.
            cards[i].transform.localPosition = Vector3.zero;
            cards[i].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// 清空一个出招位，closeCard为true时卡牌回到卡池
    /// </summary>
    public void ClearCards(int index, bool closeCard)
    {
        if (closeCard && filledCards[index] != null)
        {
            filledCards[index].CloseCard();
        }
        filledCards[index] = null;
    }

    public void ClearHolders()
    {
        for (int i = 0; i < filledCards.Length; i++)
        {
            ClearCards(i, true);
        }
    }
}
