using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's scenes by build index.
/// </summary>
public class SceneControl
{
    /// <summary>
    /// Each value is the scene's build index.
    /// </summary>
    public enum SceneName
    {
        StartMenu = 0,
        Main = 1
    }

    public void LoadScene(SceneName sceneName)
    {
        SceneManager.LoadScene((int)sceneName);
    }
}
