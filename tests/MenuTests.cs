using System.IO;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartShowsTheMainMenuWithTheSettingsHidden()
    {
        // No Play here, so these tests start at the main menu.
        Assert.Equal("MainMenu", Scene);
        Assert.True(Visible("Play") && Visible("Settings") && Visible("Quit"));
        Assert.False(Visible("SettingsMenu"));
    }

    [Fact]
    public void PlayGoesThroughTheLoadingScreenToTheLevel()
    {
        Run("click Play");
        Assert.Equal("Loading...", Text("Loading"));
        // The loading screen shows at once and is gone 0.1 s later.
        Run("wait 0.1");
        Assert.Equal("Level_1", Scene);
        Assert.True(Visible("Player") && Visible("Hand crosshair") && Visible("Enemy armed") && Visible("Enemy unarmed") && Visible("Enemy static"));
    }

    [Fact]
    public void SettingsShowTheKeysAndSensitivitiesAndBackSaves()
    {
        Run("click Settings");
        Assert.False(Visible("Play"));
        Assert.Equal(new[] { "W", "S", "A", "D" }, new[] { Text("Forward key"), Text("Backward key"), Text("Left key"), Text("Right key") });
        Assert.Contains("SensitivityX: 0.50", game.Screen());
        Assert.Contains("SensitivityY: 0.50", game.Screen());
        Run("click Back");
        Assert.True(Visible("Play"));
        Assert.False(Visible("SettingsMenu"));
        // Back writes gameData.json into this test's data folder.
        Assert.True(File.Exists(Path.Combine(dataPath, "gameData.json")));
    }

    [Fact]
    public void ARebindingWaitsForAKeyIgnoresTheMouseAndLastsAfterARestart()
    {
        Run("click Settings", "click Forward");
        Assert.True(Visible("Prompt"));
        Assert.Contains("[Forward] (not interactable)", game.Screen());
        // A mouse button must not complete the rebinding, so the prompt stays up.
        Run("press leftButton", "release leftButton");
        Assert.True(Visible("Prompt"));
        Run("press i", "release i");
        Assert.False(Visible("Prompt"));
        Assert.Equal("I", Text("Forward key"));

        // A new Game on the same folder must read the binding back.
        Restart();
        Run("click Settings");
        Assert.Equal("I", Text("Forward key"));
        Run("click Back");
        Play();
        Run("press w", "wait 0.2", "release w");
        Assert.Equal(0, Player.position.z, 3);
        Run("press i", "wait 0.1", "release i");
        Assert.True(Player.position.z > 0.5f);
    }

    [Fact]
    public void SensitivityIsSavedAndTurnsTheCamera()
    {
        Run("click Settings", "slide SensitivityX 0.8", "slide SensitivityY 0.2", "click Back");
        Restart();
        Run("click Settings");
        Assert.Contains("SensitivityX: 0.80", game.Screen());
        Assert.Contains("SensitivityY: 0.20", game.Screen());
        Run("click Back");
        Play();
        Run("mouse 0 -100");
        // With SensitivityY at 0.2, moving the mouse down by 100 pitches the camera 100 × 0.2 = 20
        // degrees.
        Assert.Equal(20, Camera.rotation.eulerAngles.x, 2);
    }

    [Fact]
    public void DefaultsRestoreKeysAndSensitivitiesAndSaveThem()
    {
        // Defaults must overwrite a binding and sensitivity that were already saved. The restart
        // checks that the defaults were saved too.
        Run("click Settings", "click Forward", "press i", "release i", "slide SensitivityX 0.9", "click Back", "click Settings", "click Defaults");
        Assert.Equal("W", Text("Forward key"));
        Assert.Contains("SensitivityX: 0.50", game.Screen());
        Restart();
        Run("click Settings");
        Assert.Equal("W", Text("Forward key"));
        Assert.Contains("SensitivityX: 0.50", game.Screen());
    }

    [Fact]
    public void TheEndOfGameMenuSaysTheResultAndGoesBackToTheMenu()
    {
        // playerWon is read when the menu loads, so ReloadScene shows the new value.
        SceneManager.playerWon = true;
        SceneManager.LoadScene(SceneManager.Scene.EndOfGameMenu, true);
        Run("wait 0.1");
        Assert.Equal("You won!", Text("Result"));
        SceneManager.playerWon = false;
        SceneManager.ReloadScene();
        Run("wait 0.1");
        Assert.Equal("You lost!", Text("Result"));
        Run("click Back to menu");
        Assert.Equal("MainMenu", Scene);
    }
}
