/// <summary>
/// Loads scenes by their enum name, either directly or through LoadingMenu: LoadScene stores the
/// target and shows the loading scene, whose LoadingCallback then loads the stored target.
/// playerWon is a static flag that keeps its value across scene loads.
/// </summary>
public static class SceneManager
{
    public enum Scene
    {
        MainMenu,
        LoadingMenu,
        Level_1,
        EndOfGameMenu
    }

    public static bool playerWon = false;

    /// <summary>
    /// Stays MainMenu, the enum's first value, until a load through the loading screen sets it.
    /// </summary>
    private static Scene targetScene;

    public static void LoadScene(Scene scene, bool useLoadingScreen)
    {
        if (useLoadingScreen)
        {
            targetScene = scene;
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scene.LoadingMenu.ToString());
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene.ToString());
        }
    }

    public static void LoadMenu()
    {
        LoadScene(Scene.MainMenu, false);
    }

    public static void ReloadScene()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // Called by the loading screen once it shows.
    public static void LoadingCallback()
    {
        LoadScene(targetScene, false);
    }
}
