/// <summary>
/// An enum value stored as an int with a count, as saved.
/// </summary>
[System.Serializable]
public class IntIDandNum
{
    public int id;
    public int numbers;
}
