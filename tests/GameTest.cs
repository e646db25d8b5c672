using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the program as the example does, with its own saved-data folder, and drives it with typed commands.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A fresh folder per test keeps saved settings from leaking between tests. Restart keeps the
    /// same folder to act as a relaunch.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid());
    protected readonly StringWriter log = new StringWriter();
    protected Game game;

    protected GameTest()
    {
        // Console.SetOut is process-wide, one reason the tests must not run in parallel.
        Console.SetOut(log);
        game = new Game(dataPath);
    }

    public void Dispose()
    {
        // The folder exists only if something was saved.
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    protected void Restart() => game = new Game(dataPath);
    protected void Run(params string[] lines) { foreach (string line in lines) log.Write(game.Run(line)); }
    protected void Click() => Run("press leftButton", "release leftButton");
    protected void Play() => Run("click Play", "wait 0.6");
    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    /// <summary>
    /// Find skips inactive and destroyed objects, so hidden and removed both read as not visible.
    /// </summary>
    protected static bool Visible(string name) => GameObject.Find(name) != null;
    protected static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    protected static Transform Player => GameObject.Find("Player").transform;
    protected static Transform Camera => GameObject.Find("Camera").transform;
    protected static string Holding(string name) => GameObject.Find(name).GetComponent<ItemHolder>().GetItem()?.GetItemSO().itemName;
    protected static GameObject[] Bullets => Engine.Objects.Where(o => o.name == "Bullet").ToArray();
    /// <summary>
    /// Relies on the animator sitting on each enemy's fourth child.
    /// </summary>
    protected static Animator AnimatorOf(string enemy) => GameObject.Find(enemy).transform.GetChild(3).GetComponent<Animator>();
}
