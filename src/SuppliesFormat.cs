/// <summary>
/// Shape of Supply_Data.json.
/// </summary>
[System.Serializable]
public class SuppliesFormat
{
    public SupplyInfo[] items;
}
