using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools card views by kind; each card is given its own return callback, which queues it and
/// re-parents it under the pool.
/// </summary>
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

    SingleBaseCard GetAttackCard(BaseCard baseCard)
    {
        if (attackCardsPool.Count > 0)
        {
            var a = attackCardsPool.Dequeue();
            a.ShowValue(baseCard.value);
            a.OpenCard();
            return a;
        }
        else
        {
            var a = CreateAttackCard();
            a.ShowValue(baseCard.value);
            a.OpenCard();
            return a;
        }
    }

    SingleBaseCard GetDefenseCard(BaseCard baseCard)
    {
        if (defenseCardsPool.Count > 0)
        {
            var a = defenseCardsPool.Dequeue();
            a.ShowValue(baseCard.value);
            a.OpenCard();
            return a;
        }
        else
        {
            var a = CreattDefenseCard();
            a.ShowValue(baseCard.value);
            a.OpenCard();
            return a;
        }
    }

    public SingleMijiCard GetMijiCard(string id)
    {
        // The card data is fetched before dequeuing, so every reused card is refilled.
        var cardInfo = Singleton<DataBaseAccess>.Instance.GetCard(id);//肯定能取到,除此之外再无可能,除非背包是测试模式
        if (mijiCardsPool.Count > 0)
        {
            var a = mijiCardsPool.Dequeue();
            a.ShowValue(cardInfo);
            a.OpenCard();
            return a;
        }
        else
        {
            var a = CreateMijiCard();
            a.ShowValue(cardInfo);
            a.OpenCard();
            return a;
        }
    }

    SingleBaseCard CreateAttackCard()
    {
        var a = Instantiate(attackCardPrefab).GetComponent<SingleBaseCard>();
        a.Init(CardType.Attack, BackToAttackQueue);
        return a;
    }

    void BackToAttackQueue(SingleCard s)
    {
        attackCardsPool.Enqueue((SingleBaseCard)s);
        s.transform.SetParent(transform);
    }

    SingleBaseCard CreattDefenseCard()
    {
        var a = Instantiate(defenseCardPrefab).GetComponent<SingleBaseCard>();
        a.Init(CardType.Defense, BackToDefenseQueue);
        return a;
    }

    void BackToDefenseQueue(SingleCard s)
    {
        defenseCardsPool.Enqueue((SingleBaseCard)s);
        s.transform.SetParent(transform);
    }

    SingleMijiCard CreateMijiCard()
    {
        var a = Instantiate(mijiCardPrefab).GetComponent<SingleMijiCard>();
        a.Init(CardType.Miji, BackToMijiQueue);
        return a;
    }

    void BackToMijiQueue(SingleCard s)
    {
        mijiCardsPool.Enqueue((SingleMijiCard)s);
        s.transform.SetParent(transform);
    }
}
