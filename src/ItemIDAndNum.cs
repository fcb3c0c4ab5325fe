/// <summary>
/// An item id with a count, as saved and as given by plot rewards.
/// </summary>
[System.Serializable]
public class ItemIDAndNum
{
    public string id;
    public int numbers;
}
