/// <summary>
/// Shape of SpecialItem_Data.json.
/// </summary>
[System.Serializable]
public class SpecialFormat
{
    public SpecialInfo[] items;
}
