/*
 * Runs the player's three slots through the base-card and miji phases. Init hooks each slot's
 * enter and exit to hoveredSlot and the shared isMouseHovered flag, and its click to ReturnCard.
 * Update watches for a mouse release while a dragged card is over a slot and calls DropCard.
 * DropCard either seats a base card or applies a miji to the player and enemy cards at that index.
 * Results go out as events: drag completed or cancelled, card returned, resources spent and next
 * phase.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 玩家的三个出招位：拖来的基础牌放进空位，点一下放回手牌；秘籍阶段把秘籍拖到某位上，
/// 作用于该位的双方卡牌并扣除消耗与策略点；出招按钮进入下一阶段。
/// </summary>
public class PlayerCardHolderInBattle : MonoBase
{
    [SerializeField] EventTriggerScriptable[] slots;

    [SerializeField] EnemyCardHolderInBattle enemyCardHolder;

    [SerializeField] Button attackButton;

    [SerializeField] Text hintText;

    SingleBaseCard[] filledCards = new SingleBaseCard[3];

    /// <summary>
    /// Battle state shared with other battle parts. This class writes isMouseHovered; the battle
    /// bag reads strPoint from it.
    /// </summary>
    SharedInfoInBattle sharedInfoInBattle;

    /// <summary>
    /// Minus one means no slot is under the pointer. DropCard indexes with this value, so Update
    /// checks that it is 0 or above first.
    /// </summary>
    int hoveredSlot = -1;

    /// <summary>
    /// 出招位上的牌（同一个数组，清位后对应项为null）
    /// </summary>
    public SingleBaseCard[] FilledCards => filledCards;

    public void Init(SharedInfoInBattle _shareinfo)
    {
        base.Init();
        sharedInfoInBattle = _shareinfo;
        for (int i = 0; i < slots.Length; i++)
        {
            // A per-slot copy. Capturing i would give every slot's actions the loop's final value,
            // 3.
            int index = i;
            slots[i].SetEnterAction(() =>
            {
                hoveredSlot = index;
                sharedInfoInBattle.isMouseHovered = true;
            });
            slots[i].SetExitAction(() =>
            {
                hoveredSlot = -1;
                sharedInfoInBattle.isMouseHovered = false;
            });
            slots[i].SetClickAction(() => { ReturnCard(index); });
        }
        attackButton.onClick.AddListener(OnClickAttack);
        RegisterEvent(EventCode.DragCard);
    }

    void Update()
    {
        // 拖着卡牌在某个出招位上松开
        if (OnMouseUI_Battle.dragedCard != null && hoveredSlot >= 0 && Input.GetMouseButtonUp(0))
        {
            // A drop needs three things at once: a dragged card, a hovered slot, and the button
            // released in this frame.
            DropCard(OnMouseUI_Battle.dragedCard);
        }
    }

    void DropCard(SingleCard card)
    {
        if (BattleSceneUI.currentPace == BattlePace.Miji)
        {
            // In the miji phase the dragged card is cast to SingleMijiCard. It is applied to the
            // slot, not placed in it.
            ApplyMiji(hoveredSlot, ((SingleMijiCard)card).CardInfo);
            SendEvent(EventCode.DragCardCompleted, card);
            return;
        }
        // 悬停的位被占了就放进第一个空位，没有空位则放回手牌
        int index = filledCards[hoveredSlot] == null ? hoveredSlot : System.Array.IndexOf(filledCards, null);
        if (index < 0)
        {
            SendEvent(EventCode.DragCardCancel, card);
            return;
        }
        filledCards[index] = (SingleBaseCard)card;
        card.transform.SetParent(slots[index].transform);
        card.transform.localPosition = Vector3.zero;
        card.transform.localScale = Vector3.one;
        SendEvent(EventCode.DragCardCompleted, card);
    }

    /// <summary>
    /// 秘籍作用于这一位：己方牌的增益、敌方牌的削弱、附带的状态与特效，再扣体力、内力和一个策略点
    /// </summary>
    void ApplyMiji(int index, CardInfo info)
    {
        SingleBaseCard playerCard = filledCards[index];
        SingleBaseCard enemyCard = enemyCardHolder.FilledCards[index];
        // A boost applies only to the matching card type. Example: BoostSelfAtk 2 raises an attack
        // card by 2 and leaves a defense card unchanged.
        if (playerCard.CardType == CardType.Attack && info.BoostSelfAtk != 0)
        {
            playerCard.ChangeValue(info.BoostSelfAtk);
        }
        if (playerCard.CardType == CardType.Defense && info.BoostSelfDef != 0)
        {
            playerCard.ChangeValue(info.BoostSelfDef);
        }
        if (enemyCard.CardType == CardType.Attack && info.ReduceEnemyAtk != 0)
        {
            // Reductions are negated before ChangeValue. Example: ReduceEnemyAtk 3 passes -3.
            enemyCard.ChangeValue(-info.ReduceEnemyAtk);
        }
        if (enemyCard.CardType == CardType.Defense && info.ReduceEnemyDef != 0)
        {
            enemyCard.ChangeValue(-info.ReduceEnemyDef);
        }
        // Buffs and specials are appended, so two miji on one slot both take effect.
        playerCard.selfBuff.AddRange(info.selfBuff);
        playerCard.enemyDebuff.AddRange(info.enemyDebuff);
        if (info.cardSpecial != CardSpecial.None)
        {
            playerCard.cardSpecial.Add(info.cardSpecial);
        }
        SendEvent(EventCode.UseTiliInBattle, info.costTili);
        SendEvent(EventCode.UseNeliInBattle, info.costNeiLi);
        // The costs go out as events, and their listeners spend tili, neili and one strategy point
        // per miji.
        SendEvent(EventCode.ChangeStrPointInBattle, -1);
    }

    /// <summary>
    /// 出招阶段点击已放的牌，放回手牌
    /// </summary>
    void ReturnCard(int index)
    {
        // A card can be returned only in the base-card phase, in normal mode, from a filled slot.
        if (BattleSceneUI.currentPace != BattlePace.BaseCard || BattleSceneUI.operMode != OperMode.Normal || filledCards[index] == null)
        {
            return;
        }
        SingleBaseCard card = filledCards[index];
        // False keeps the card alive so it can go back to the hand instead of the pool.
        ClearCards(index, false);
        SendEvent(EventCode.ReturnBaseCardToChooseCard, card);
    }

    void OnClickAttack()
    {
        if (BattleSceneUI.operMode != OperMode.Normal)
        {
            return;
        }
        // In the base-card phase all three slots must be filled. In any other phase the button
        // advances at once.
        if (BattleSceneUI.currentPace == BattlePace.BaseCard && System.Array.IndexOf(filledCards, null) >= 0)
        {
            WarningMsgManager.Instance.ShowMsg("请先放满三个出招位", WarningColor.Red);
            return;
        }
        SendEvent(EventCode.NextBattlePace);
    }

    public void SetAttackButotn(bool isOn)
    {
        attackButton.interactable = isOn;
    }

    public void InitPanel_BasePace()
    {
        hintText.text = "将三张招式牌拖入出招位，点击出招";
    }

    public void InitPanel_MijiPace()
    {
        hintText.text = "将秘籍拖到出招位上施展，点击出招开战";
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

    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case (EventCode.DragCard):
                // 从手牌拿起卡牌时指针在手牌上，不在出招位上
                hoveredSlot = -1;
                // Clears the shared hover flag too, so other battle parts do not see a hover left
                // over from before the drag.
                sharedInfoInBattle.isMouseHovered = false;
                break;
        }
    }
}
