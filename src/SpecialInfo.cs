/// <summary>
/// Special item data: enemy loot and plot items, with only the shared item fields.
/// </summary>
[System.Serializable]
public class SpecialInfo : ItemBase
{
}
