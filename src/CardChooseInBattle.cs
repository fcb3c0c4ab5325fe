/*
 * Holds the player's hand during battle as a row of slots, each parenting one card. Init builds
 * five slots and subscribes to the drag events; the two InitPanel methods fill the slots in order,
 * lay them out and fly them in. Pressing a slot picks its card, checks Miji costs, disables every
 * slot and sends DragCard; DragCardCancel or DragCardCompleted later re-enable the slots. cards
 * and cardSlots stay index-aligned, with card i in slot i, so an emptied slot is moved to the end
 * of the list and of the sibling order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CardChooseInBattle : MonoBase
{
    List<EventTriggerScriptable> cardSlots;

    [SerializeField] GameObject cardSlotPrefab;

    List<SingleCard> cards;

    Transform cardStartPos;

    /// <summary>
    /// Upper bound on the gap between neighbouring cards, so a small hand is bunched rather than
    /// spread over the whole width.
    /// </summary>
    float maxDistance = 80;

    int initCardsNumber = 5;

    /// <summary>
    /// Row span in local units that ArrangeCards spreads cards across; Init sets it to 510.
    /// </summary>
    float width;

    float cardWidth = 138;

    SharedInfoInBattle sharedInfoInBattle;

    GameData gd;

    public void Init(SharedInfoInBattle _shareinfo)
    {
        base.Init();
        cardSlots = new List<EventTriggerScriptable>();

        cardStartPos = transform.Find("CardStartPos");

        for (int i = 0; i < initCardsNumber; i++)
        {
            var slot = Instantiate(cardSlotPrefab).GetComponent<EventTriggerScriptable>();
            cardSlots.Add(slot);
            slot.transform.SetParent(transform);
            slot.transform.localScale = Vector3.one;
            slot.name = "Card" + i;
            // The lambda captures this iteration's slot, so each slot reports itself, and
            // MouseDownAct then looks up the slot's current index rather than i.
            cardSlots[i].SetPointerDownAction(() =>
            {
                MouseDownAct(slot);
            });
        }

        cards = new List<SingleCard>();
        RegisterEvent(EventCode.DragCardCancel);
        RegisterEvent(EventCode.DragCardCompleted);
        RegisterEvent(EventCode.ReturnBaseCardToChooseCard);
        width = 510;
        gd = Singleton<GameManager>.Instance.GameData;
        sharedInfoInBattle = _shareinfo;
    }

    /// <summary>
    /// Records each slot's laid-out position, snaps every slot to the start point at half scale
    /// with its trigger disabled, then launches them 0.2 s apart. Each slot's trigger is re-enabled
    /// when its move ends. ArrangeCards must run first, because the end points are read from the
    /// current positions. Miji cards use divide 1.5, so 0.75 s becomes 0.5 s and the stagger
    /// becomes about 0.133 s.
    /// </summary>
    IEnumerator FlyIn(bool isBaseCard)
    {
        Vector2[] endPos = new Vector2[cardSlots.Count];
        for (int i = 0; i < cardSlots.Count; i++)
        {
            endPos[i] = cardSlots[i].transform.localPosition;
            cardSlots[i].transform.localPosition = cardStartPos.localPosition;
            cardSlots[i].transform.localScale = Vector2.one * 0.5f;
            cardSlots[i].enabled = false;
        }
        float divide = isBaseCard ? 1f : 1.5f;
        for (int i = 0; i < cardSlots.Count; i++)
        {
            int index = i;
            cardSlots[i].transform.DOLocalMove(endPos[i], 0.75f / divide).SetEase(Ease.InCubic)
                .OnComplete(() =>
                {
                    cardSlots[index].enabled = true;
                });

            cardSlots[i].transform.DOScale(Vector2.one, 0.7f / divide);
            yield return new WaitForSeconds(0.2f / divide);
        }
        yield return null;
    }

    /// <summary>
    /// The gap is (width - cardWidth/2) / count, capped at maxDistance. With 5 cards, (510 - 69) /
    /// 5 = 88.2 is capped to 80, giving x = -186, -106, -26, 54, 134; with 7 cards the gap is 63. A
    /// count of zero places nothing.
    /// </summary>
    void ArrangeCards(int cardNumbers)
    {
        // 计算卡牌之间的间距
        float temp = (width - cardWidth / 2) / cardNumbers;
        float distance = temp < maxDistance ? temp : maxDistance;
        // 从左到右排列卡牌
        for (int i = 0; i < cardNumbers; i++)
        {
            // 计算卡牌位置
            cardSlots[i].transform.localPosition = new Vector3(-width / 2 + cardWidth / 2 + distance * i, 0f, 0);
        }
    }

    /// <summary>
    /// SetCard appends and indexes cardSlots directly, so the hand must be empty and the base cards
    /// must not outnumber the slots.
    /// </summary>
    public void InitPanel_BaseCard(List<SingleBaseCard> baseCards)
    {
        for (int i = 0; i < baseCards.Count; i++)
        {
            SetCard(i, baseCards[i]);
        }
        ArrangeCards(cards.Count);
        StartCoroutine(FlyIn(true));
    }

    public void InitPanel_MijiCard(List<SingleMijiCard> mijiCards)
    {
        // Closes each current card and hides its slot before the list is cleared, so the new Miji
        // cards start at index 0.
        for (int i = 0; i < cards.Count; i++)
        {
            if(cards[i] != null)
            {
                cards[i].CloseCard();
            }
            cardSlots[i].gameObject.SetActive(false);
        }
        cards.Clear();

        for (int i = 0; i < mijiCards.Count; i++)
        {
            // The slot list grows on demand when there are more Miji cards than slots; a new slot
            // gets the same press handler but no name.
            if (cardSlots.Count <= i)
            {
                var slot = Instantiate(cardSlotPrefab).GetComponent<EventTriggerScriptable>();
                cardSlots.Add(slot);
                slot.transform.SetParent(transform);
                slot.transform.localScale = Vector3.one;
                slot.SetPointerDownAction(() =>
                {
                    MouseDownAct(slot);
                });
            }

            SetCard(i, mijiCards[i]);
        }
        ArrangeCards(cards.Count);
        StartCoroutine(FlyIn(false));
    }



    /// <summary>
    /// Appends to cards and parents the card to slot index, so index must equal the card's new
    /// position in cards to keep the lists aligned. Callers pass cards.Count, or a loop index on an
    /// empty list. The transform reset centres the card in its slot.
    /// </summary>
    public void SetCard(int index, SingleCard card)
    {
        cards.Add(card);
        card.transform.SetParent(cardSlots[index].transform);
        cardSlots[index].gameObject.SetActive(true);
        card.transform.localPosition = Vector3.zero;
        card.transform.localScale = Vector3.one;
        card.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    void MouseDownAct(EventTriggerScriptable slot)
    {
        if (BattleSceneUI.operMode == OperMode.Reviewing)
        {
            return;
        }
        var pickedCard = cards[cardSlots.IndexOf(slot)];

        if (pickedCard == null)
        {
            return;
        }

        if(BattleSceneUI.currentPace == BattlePace.Miji)
        {
            // In the Miji pace the picked card has to be a SingleMijiCard for this cast.
            SingleMijiCard smCard = (SingleMijiCard)pickedCard;

            if(sharedInfoInBattle.strPoint <= 0)
            {
                WarningMsgManager.Instance.ShowMsg("策略点不足", WarningColor.Red);
                return;
            }

            // Couraged lowers the Tili requirement: cost 5 with Couraged 2 needs at least 3 Tili.
            // A missing stat counts as 0; the Neili check below works the same way with Energetic.
            if (gd.Tili < smCard.CardInfo.costTili - (gd.Stats.stats.ContainsKey(StatType.Couraged) ? gd.Stats.stats[StatType.Couraged] : 0))
            {
                WarningMsgManager.Instance.ShowMsg("体力不足", WarningColor.Red);
                return;
            }

            if (gd.Neili < smCard.CardInfo.costNeiLi - (gd.Stats.stats.ContainsKey(StatType.Energetic) ? gd.Stats.stats[StatType.Energetic] : 0))
            {
                WarningMsgManager.Instance.ShowMsg("内力不足", WarningColor.Red);
                return;
            }
        }

        // Disabling every slot blocks a second pick until the drag ends.
        foreach (var thisSlot in cardSlots)
        {
            thisSlot.enabled = false;
        }

        SendEvent(EventCode.DragCard, pickedCard);

        // Moving the emptied slot to the end of cardSlots and of the sibling order keeps the
        // remaining cards in matching slots before they are re-laid out.
        cards.Remove(pickedCard);
        slot.gameObject.SetActive(false);
        cardSlots.Remove(slot);
        slot.transform.SetAsLastSibling();
        cardSlots.Add(slot);
        ArrangeCards(cards.Count);
        BattleSceneUI.operMode = OperMode.DragingCard;

        Singleton<Sound>.Instance.PlayEffect("卡牌拾取");
    }
    
    public void ClearHolders()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i] != null)
            {
                cards[i].CloseCard();
            }
            cardSlots[i].gameObject.SetActive(false);
        }
        cards.Clear();
    }
    public override void Execute(string eventcode, object args)
    {
        switch (eventcode)
        {
            case (EventCode.ReturnBaseCardToChooseCard):
                // The returned card goes into slot cards.Count, the first slot past the current
                // cards, which after one pick is the slot moved to the end; this case leaves the
                // slots disabled.
                SetCard(cards.Count, (SingleCard)args);
                ArrangeCards(cards.Count);
                Singleton<Sound>.Instance.PlayEffect("卡牌取消");
                break;
            case (EventCode.DragCardCancel):
                foreach (var thisSlot in cardSlots)
                {
                    thisSlot.enabled = true;
                }
                // A cancelled drag re-enables the slots and then gives the card back the same way.
                SetCard(cards.Count, (SingleCard)args);
                ArrangeCards(cards.Count);
                Singleton<Sound>.Instance.PlayEffect("卡牌取消");
                break;
            case (EventCode.DragCardCompleted):
                foreach (var thisSlot in cardSlots)
                {
                    thisSlot.enabled = true;
                }
                Singleton<Sound>.Instance.PlayEffect("卡牌取消");
                break;
        }
    }
}
