using UnityEngine;

/// <summary>
/// Empty base for entities.
/// </summary>
public class EntityBase : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
