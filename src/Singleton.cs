using UnityEngine;

/// <summary>
/// One instance per type, kept across scene loads. A later duplicate destroys its own object in
/// Awake, so only the first instance's Init runs.
/// </summary>
public class Singleton<T> : MonoBase where T : Singleton<T>
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        if (Instance == null)
        {
            Instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
}
