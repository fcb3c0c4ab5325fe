using System.Collections.Generic;

/// <summary>
/// Shape of DialogEvent.json.
/// </summary>
[System.Serializable]
public class DialogEvent
{
    public List<Dialogue> dialogE;
}
