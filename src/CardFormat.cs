/// <summary>
/// Shape of Card_Data.json.
/// </summary>
[System.Serializable]
public class CardFormat
{
    public CardInfo[] cards;
}
