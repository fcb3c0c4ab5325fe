/*
 * A pooled card view that stores its CardType and a return-to-pool callback given to Init.
 * CloseCard deactivates the object and then invokes that callback, so Init has to run before
 * CloseCard or the call fails on a null delegate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 战斗中的一张卡牌视图：知道自己的种类，关闭时回到所属的卡池。
/// </summary>
public class SingleCard : MonoBehaviour
{
    CardType cardType;

    Action<SingleCard> backToPool;

    protected Text thisText;

    public CardType CardType => cardType;

    public void Init(CardType type, Action<SingleCard> backToPoolAct)
    {
        cardType = type;
        backToPool = backToPoolAct;
    }

    public void OpenCard()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 隐藏并交还卡池
    /// </summary>
    public void CloseCard()
    {
        gameObject.SetActive(false);
        backToPool(this);
    }
}
