/// <summary>
/// A StatType value with its stacks, as the item and card files give it.
/// </summary>
[System.Serializable]
public class StatAndStack
{
    public int stat;
    public int stack;
}
