/*
 * Loads the end-of-game menu as a loss when the player's OnPlayerDeath fires, or as a win once no
 * enemies remain. Before each load it first records the outcome in SceneManager.playerWon.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    [SerializeField] private Transform player;
    [SerializeField] private List<Transform> Enemies;

    private void Start()
    {
        player.TryGetComponent<Player>(out Player playerComponent);
        playerComponent.OnPlayerDeath += (object sender, System.EventArgs args) =>
        {
            SceneManager.playerWon = false;
            SceneManager.LoadScene(SceneManager.Scene.EndOfGameMenu, true);
        };
    }

    private void Update()
    {
        // Destroyed objects compare equal to null in Unity, so this keeps only live enemies. An
        // empty list wins on the first frame.
        Enemies.RemoveAll(item => item == null);
        if (Enemies.Count == 0)
        {
            SceneManager.playerWon = true;
            SceneManager.LoadScene(SceneManager.Scene.EndOfGameMenu, true);
        }
    }
}
