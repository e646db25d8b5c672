/*
 * Owns the time scale for the level: Pause stores the current scale and sets 0, Unpause restores
 * it, and the time-slow input toggles between 1 and slowTimeScale. Awake resets the scale to 1 and
 * subscribes to the static event; OnDestroy unsubscribes, so a destroyed instance is no longer
 * called.
 */
using System;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public static TimeManager Instance {get; private set;}

    [Header("Settings")]
    [SerializeField] private float slowTimeScale = 0.2f;

    private float timeScaleBeforePause = 1f;

    private void Awake()
    {
        Instance = this;
        Time.timeScale = 1f;
        InputManager.OnTimeSlowPerformedEvent += ToggleTimeSlow;
    }

    private void OnDestroy()
    {
        InputManager.OnTimeSlowPerformedEvent -= ToggleTimeSlow;
    }

    public void Pause()
    {
        timeScaleBeforePause = Time.timeScale;
        Time.timeScale = 0f;
    }

    public void Unpause()
    {
        Time.timeScale = timeScaleBeforePause;
    }

    private void ToggleTimeSlow(object sender, EventArgs args)
    {
        // Any scale other than 1, such as 0.2, toggles back to 1.
        Time.timeScale = Time.timeScale == 1f ? slowTimeScale : 1f;
    }
}
