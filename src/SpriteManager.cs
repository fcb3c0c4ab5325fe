/*
 * Holds sprite assets set in the inspector and exposes them through a static Instance that the
 * first Awake assigns. The lookups return null for an icon id that is not in the dictionary, for a
 * portrait index at or past the end of its array, and for an item level past the end of
 * itemLevelBg.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;


public class SpriteManager : SerializedMonoBehaviour {

    public Dictionary<string, Sprite> itemsIconImages;
    public Sprite[] statImages;
    public Sprite[] itemFrameIamges;
    public Sprite[] tagSprite;

    public Sprite Blank;
    public Sprite Crossing;
    public static SpriteManager Instance;
    public Sprite[] charHeadProtraits;
    public Sprite[] itemLevelBg;

    public Sprite MiJiIcon;
    public Sprite[] mijiCardCamp;

    void Awake()
    {
        if(Instance == null)
        {
            // Later instances leave Instance pointing at the first one.
            Instance = this;
        }
    }

    public Sprite GetItemIconImage(string id)
    {
        if (itemsIconImages.ContainsKey(id))
        {
            return itemsIconImages[id];
        }
        else
        {
            return null;
        }
    }
    
    public Sprite GetCharChatFig(int id)
    {
        if (id < charHeadProtraits.Length)
        {
            return charHeadProtraits[id];
        }
        else
        {
            return null;
        }
    }

    public Sprite GetItemLevelBGColor(ItemLevel itemLevel)
    {
        // The enum's numeric value is the index, so itemLevelBg must follow ItemLevel's order.
        int typeId = (int)itemLevel;
        if (typeId < itemLevelBg.Length)
        {
            return itemLevelBg[typeId];
        }
        else
        {
            return null;
        }
    }

    public Sprite GetMijiCardImage(bool isCardBuffself)
    {
        
        // true selects the first camp sprite and false the second.
        if(isCardBuffself) return mijiCardCamp[0];
        else return mijiCardCamp[1];
    }
    
    
}
