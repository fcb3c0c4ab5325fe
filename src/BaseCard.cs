/*
 * Serializable pair of a card type and its numeric value.
 */
using UnityEngine;

[System.Serializable]
public class BaseCard
{
    public CardType cardType;
    public int value;

}
