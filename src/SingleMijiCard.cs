/*
 * Fills a Miji card's face from a CardInfo and keeps that info for later cost checks. ShowValue
 * lights as many of the first three level points as itemLevel. It shows the Neili cost if there is
 * one and otherwise the Tili cost, each lowered by the player's matching stat. Power and art come
 * from the first positive boost or reduction field.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleMijiCard : SingleCard
{
    [SerializeField]
    Image cardImage;
    [SerializeField]
    Text des;
    [SerializeField]
    Text cost;
    [SerializeField]
    Text power;
    [SerializeField]
    Text title;
    [SerializeField]
    GameObject[] points;

    CardInfo cardInfo;
    public CardInfo CardInfo { get => cardInfo; set => cardInfo = value; }

    public void ShowValue(CardInfo cardInfo)
    {
        var gd = Singleton<GameManager>.Instance.GameData;
        des.text = cardInfo.cardAtrDes;
        title.text = cardInfo.Name;
        this.cardInfo = cardInfo;
        int level = (int)cardInfo.itemLevel;
        // Only three points are touched, so a level above 3 lights all three, and points needs at
        // least three entries.
        for (int i = 0; i < 3; i++)
        {
            if(i < level)
            {
                if (points[i].activeSelf == false)
                {
                    points[i].SetActive(true);
                }
            }
            else
            {
                if (points[i].activeSelf == true)
                {
                    points[i].SetActive(false);
                }
            }
        }
        if (cardInfo.costNeiLi > 0)
        {
            cost.color = StaticData.neiliColor;
            int c = cardInfo.costNeiLi;
            if (gd.Stats.stats.ContainsKey(StatType.Energetic))
            {
                // The clamp keeps the shown cost between 0 and the base: cost 4 shows 0 with
                // Energetic 6 and 3 with Energetic 1.
                c = Mathf.Clamp(c - gd.Stats.stats[StatType.Energetic], 0, c);
            }
            cost.text = c.ToString();
        }
        else
        {
            cost.color = StaticData.tiliColor;
            int c = cardInfo.costTili;
            if (gd.Stats.stats.ContainsKey(StatType.Couraged))
            {
                c = Mathf.Clamp(c - gd.Stats.stats[StatType.Couraged], 0, c);
            }
            cost.text = c.ToString();
        }
        // Self boosts use GetMijiCardImage(true) and enemy reductions use false. If no field is
        // positive, power and art keep the previous values, which matters for cards reused from
        // the pool.
        if (cardInfo.BoostSelfAtk > 0)
        {
            power.text = cardInfo.BoostSelfAtk.ToString();
            cardImage.sprite = SpriteManager.Instance.GetMijiCardImage(true);
        }
        else if (cardInfo.BoostSelfDef > 0)
        {
            cardImage.sprite = SpriteManager.Instance.GetMijiCardImage(true);
            power.text = cardInfo.BoostSelfDef.ToString();
        }
        else if (cardInfo.ReduceEnemyAtk > 0)
        {
            cardImage.sprite = SpriteManager.Instance.GetMijiCardImage(false);
            power.text = cardInfo.ReduceEnemyAtk.ToString();
        }
        else if (cardInfo.ReduceEnemyDef > 0)
        {
            cardImage.sprite = SpriteManager.Instance.GetMijiCardImage(false);
            power.text = cardInfo.ReduceEnemyDef.ToString();
        }
    }
}
