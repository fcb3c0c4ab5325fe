/*
 * Runs the game through GameRunner to check that the start menu's buttons start disabled at x
 * -1500, settle into place after a wait, that Exit requests quit, and that Continue is enabled
 * only with a save file.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start menu.</summary>
public class StartMenuTests
{
    [Fact]
    public void ButtonsSlideInAndBecomeClickable_ContinueOnlyWithASave()
    {
        using var game = new GameRunner();
        Assert.Contains("StartGame [button, disabled at (-1500.00", game.Show("Canvas"));

        // Continue stays disabled here because no save file was written.
        game.Wait(5);
        string menu = game.Show("Canvas");
        Assert.Contains("StartGame [button at (0.00, 100.00)]", menu);
        Assert.Contains("Continue [button, disabled at (0.00, 0.00)]", menu);
        Assert.Contains("Exit [button at (0.00, -100.00)]", menu);

        game.Run("click Canvas/Exit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ContinueIsClickableWhenASaveFileExists()
    {
        using var game = new GameRunner();
        // Written before the wait; the content is only an empty JSON object.
        File.WriteAllText(Path.Combine(game.SaveFolder, "SaveData.json"), "{}");
        game.Wait(5);
        Assert.Contains("Continue [button at (0.00, 0.00)]", game.Show("Canvas"));
    }
}
