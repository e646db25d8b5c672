/*
 * Keeps a single player, publishing its Transform as Instance and enabling InputManager for its
 * lifetime. Die raises OnPlayerDeath.
 */
using System;
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. Holds the Transform, not the Player component.
    /// </summary>
    public static Transform Instance {get; private set;}

    public event EventHandler OnPlayerDeath;

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.LogError("Multiple instances of Player found in the scene. Only one is allowed.");
            Destroy(gameObject);
            return;
        }
        Instance = gameObject.transform;
        InputManager.Enable();
    }
    private void OnDestroy()
    {
        InputManager.Disable();
    }
    public void Die()
    {
        OnPlayerDeath?.Invoke(this, EventArgs.Empty);
    }
}
