/*
 * Reuses card objects through one queue each for attack, defense and Miji cards. A getter dequeues
 * a waiting card or else instantiates the matching prefab; either way it shows the requested value
 * and opens the card. At Init, each new card is handed the method that puts it back in its queue
 * and reparents it under the pool. A base card whose type is not Attack is served from the defense
 * queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardPool : MonoBehaviour
{
    public GameObject attackCardPrefab;
    public GameObject defenseCardPrefab;
    public GameObject mijiCardPrefab;

    Queue<SingleBaseCard> attackCardsPool = new Queue<SingleBaseCard>();
    Queue<SingleBaseCard> defenseCardsPool = new Queue<SingleBaseCard>();
    Queue<SingleMijiCard> mijiCardsPool = new Queue<SingleMijiCard>();

    public SingleBaseCard GetBaseCard(BaseCard baseCard)
    {
       if(baseCard.cardType == CardType.Attack)
       {
            return GetAttackCard(baseCard);
       }
       else
       {
            return GetDefenseCard(baseCard);
       }
    }

    /// <summary>
    /// Both branches set the value and open the card, so a reused card shows fresh data just like a
    /// new one.
    /// </summary>
    SingleBaseCard GetAttackCard(BaseCard baseCard)
    {
        if (attackCardsPool.Count > 0)
        {
            var card = attackCardsPool.Dequeue();
            card.ShowValue(baseCard.value);
            card.OpenCard();
            return card;
        }
        else
        {
            var card = CreateAttackCard();
            card.ShowValue(baseCard.value);
            card.OpenCard();
            return card;
        }
    }

    SingleBaseCard GetDefenseCard(BaseCard baseCard)
    {
        if (defenseCardsPool.Count > 0)
        {
            var card = defenseCardsPool.Dequeue();
            card.ShowValue(baseCard.value);
            card.OpenCard();
            return card;
        }
        else
        {
            var card = CreateDefenseCard();
            card.ShowValue(baseCard.value);
            card.OpenCard();
            return card;
        }
    }

    public SingleMijiCard GetMijiCard(string id)
    {
        // The lookup runs before the pool check, so one result feeds both branches.
        var cardInfo = Singleton<DataBaseAccess>.Instance.GetCard(id);//肯定能取到,除此之外再无可能,除非背包是测试模式
        if (mijiCardsPool.Count > 0)
        {
            var card = mijiCardsPool.Dequeue();
            card.ShowValue(cardInfo);
            card.OpenCard();
            return card;
        }
        else
        {
            var card = CreateMijiCard();
            card.ShowValue(cardInfo);
            card.OpenCard();
            return card;
        }
    }

    SingleBaseCard CreateAttackCard()
    {
        var card = Instantiate(attackCardPrefab).GetComponent<SingleBaseCard>();
        card.Init(CardType.Attack, BackToAttackQueue);
        return card;
    }

    /// <summary>
    /// Only cards made by CreateAttackCard receive this callback, so the cast matches the queue's
    /// element type.
    /// </summary>
    void BackToAttackQueue(SingleCard s)
    {
        attackCardsPool.Enqueue((SingleBaseCard)s);
        // Reparenting under the pool takes the returned card out of whatever slot or drag holder
        // held it.
        s.transform.SetParent(transform);
    }

    SingleBaseCard CreateDefenseCard()
    {
        var card = Instantiate(defenseCardPrefab).GetComponent<SingleBaseCard>();
        card.Init(CardType.Defense, BackToDefenseQueue);
        return card;
    }

    void BackToDefenseQueue(SingleCard s)
    {
        defenseCardsPool.Enqueue((SingleBaseCard)s);
        s.transform.SetParent(transform);
    }

    SingleMijiCard CreateMijiCard()
    {
        var card = Instantiate(mijiCardPrefab).GetComponent<SingleMijiCard>();
        card.Init(CardType.Miji, BackToMijiQueue);
        return card;
    }

    void BackToMijiQueue(SingleCard s)
    {
        mijiCardsPool.Enqueue((SingleMijiCard)s);
        s.transform.SetParent(transform);
    }
}
