/*
 * Wraps one shared InputSystem_Actions instance in a static facade that turns Input System
 * callbacks into static events and polling helpers, and handles keyboard rebinding. Setup builds
 * the instance and applies saved overrides before the first scene loads, but no action fires until
 * Enable is called. Gameplay callbacks and polls are muted while the pause menu is missing or
 * paused, while pause and enemy-move are always forwarded. Rebinding and restoring share a fixed
 * mapping from the Binding enum to binding indices, and each change is written back through
 * SaveSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public static class InputManager
{
    /// <summary>
    /// Created once in Setup; every other member dereferences it, so none of them may run before
    /// Setup has.
    /// </summary>
    private static InputSystem_Actions inputActions;

    /// <summary>
    /// Each event is raised with a null sender and EventArgs.Empty, so subscribers get no input
    /// value and must poll the getters below for it.
    /// </summary>
    public static event EventHandler OnMovePerformedEvent;
    public static event EventHandler OnMoveCanceledEvent;
    public static event EventHandler OnLookPerformedEvent;

    public static event EventHandler OnJumpPerformedEvent;
    public static event EventHandler OnJumpCanceledEvent;

    public static event EventHandler OnAttackPerformedEvent;
    public static event EventHandler OnInteractPerformedEvent;

    public static event EventHandler OnPausePerformedEvent;

    public static event EventHandler OnTimeSlowPerformedEvent;
    public static event EventHandler OnEnemyMoveEvent;


    /// <summary>
    /// Unity runs this before the first scene loads, so the actions and saved overrides exist
    /// before any scene script subscribes or polls; the actions are still disabled at this point.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Setup()
    {
        inputActions = new InputSystem_Actions();
        // Reapplies keys saved by earlier rebinds, read from the same SaveSystem store that
        // RebindBinding and RestoreToDefaultBinding write.
        inputActions.LoadBindingOverridesFromJson(SaveSystem.GetKeyBindOverrides());

        // Each lambda discards the callback context, so values are only available by polling
        // through the Get and Is helpers.
        inputActions.Player.Move.performed += ctx => OnMovePerformed();
        inputActions.Player.Move.canceled += ctx => OnMoveCanceled();

        inputActions.Player.Look.performed += ctx => OnLookPerformed();

        inputActions.Player.Jump.performed += ctx => OnJumpPerformed();
        inputActions.Player.Jump.canceled += ctx => OnJumpCanceled();

        inputActions.Player.Attack.performed += ctx => OnAttackPerformed();
        inputActions.Player.Interact.performed += ctx => OnInteractPerformed();

        inputActions.Player.PauseTMP.performed += ctx => OnPausePerformed();

        inputActions.Debug.TimeSlowTMP.performed += ctx => OnTimeSlowPerformed();
        inputActions.Debug.EnemyMove.performed += ctx => OnEnemyMove();
    }

    /// <summary>
    /// Enables the listed actions one by one rather than whole maps, so an action missing from this
    /// list and from Disable stays silent.
    /// </summary>
    public static void Enable()
    {
        inputActions.Player.Move.Enable();
        inputActions.Player.Look.Enable();
        inputActions.Player.Jump.Enable();
        inputActions.Player.Attack.Enable();
        inputActions.Player.Interact.Enable();
        inputActions.Player.PauseTMP.Enable();

        inputActions.Debug.TimeSlowTMP.Enable();
        inputActions.Debug.EnemyMove.Enable();
    }

    public static void Disable()
    {
        inputActions.Player.Move.Disable();
        inputActions.Player.Look.Disable();
        inputActions.Player.Jump.Disable();
        inputActions.Player.Attack.Disable();
        inputActions.Player.Interact.Disable();
        inputActions.Player.PauseTMP.Disable();

        inputActions.Debug.TimeSlowTMP.Disable();
        inputActions.Debug.EnemyMove.Disable();
    }

    /// <summary>
    /// Drops the event when no PauseMenu instance exists or the game is paused; each gameplay
    /// handler below repeats the same guard.
    /// </summary>
    private static void OnMovePerformed()
    {
        PauseMenu pauseMenu = PauseMenu.Instance;
        if (pauseMenu == null || pauseMenu.IsPaused()) return;
        OnMovePerformedEvent?.Invoke(null, EventArgs.Empty);
    }
    private static void OnMoveCanceled()
    {
        PauseMenu pauseMenu = PauseMenu.Instance;
        if (pauseMenu == null || pauseMenu.IsPaused()) return;
        OnMoveCanceledEvent?.Invoke(null, EventArgs.Empty);
    }
    private static void OnLookPerformed()
    {
        PauseMenu pauseMenu = PauseMenu.Instance;
        if (pauseMenu == null || pauseMenu.IsPaused()) return;
        OnLookPerformedEvent?.Invoke(null, EventArgs.Empty);
    }
    private static void OnJumpPerformed()
    {
        PauseMenu pauseMenu = PauseMenu.Instance;
        if (pauseMenu == null || pauseMenu.IsPaused()) return;
        OnJumpPerformedEvent?.Invoke(null, EventArgs.Empty);
    }
    private static void OnJumpCanceled()
    {
        PauseMenu pauseMenu = PauseMenu.Instance;
        if (pauseMenu == null || pauseMenu.IsPaused()) return;
        OnJumpCanceledEvent?.Invoke(null, EventArgs.Empty);
    }
    private static void OnAttackPerformed()
    {
        PauseMenu pauseMenu = PauseMenu.Instance;
        if (pauseMenu == null || pauseMenu.IsPaused()) return;
        OnAttackPerformedEvent?.Invoke(null, EventArgs.Empty);
    }
    private static void OnInteractPerformed()
    {
        PauseMenu pauseMenu = PauseMenu.Instance;
        if (pauseMenu == null || pauseMenu.IsPaused()) return;
        OnInteractPerformedEvent?.Invoke(null, EventArgs.Empty);
    }

    /// <summary>
    /// Has no pause check, so the pause key is still delivered while paused.
    /// </summary>
    private static void OnPausePerformed()
    {
        OnPausePerformedEvent?.Invoke(null, EventArgs.Empty);
    }

    private static void OnTimeSlowPerformed()
    {
        PauseMenu pauseMenu = PauseMenu.Instance;
        if (pauseMenu == null || pauseMenu.IsPaused()) return;
        OnTimeSlowPerformedEvent?.Invoke(null, EventArgs.Empty);
    }
    /// <summary>
    /// Forwarded with no pause check, unlike the time-slow debug action.
    /// </summary>
    private static void OnEnemyMove()
    {
        OnEnemyMoveEvent?.Invoke(null, EventArgs.Empty);
    }

    /// <summary>
    /// Returns zero while paused so polled movement stops; unlike the event handlers it reads
    /// PauseMenu.Instance without a null check, so a PauseMenu instance must exist before any
    /// getter here is called.
    /// </summary>
    public static Vector2 GetMoveInput()
    {
        if (PauseMenu.Instance.IsPaused()) return Vector2.zero;
        return inputActions.Player.Move.ReadValue<Vector2>();
    }
    public static Vector2 GetLookInput()
    {
        if (PauseMenu.Instance.IsPaused()) return Vector2.zero;
        return inputActions.Player.Look.ReadValue<Vector2>();
    }
    /// <summary>
    /// triggered is true only in the frame the jump action fired, whereas IsJumpingPressed stays
    /// true for as long as the button is held.
    /// </summary>
    public static bool IsJumpTriggered()
    {
        if (PauseMenu.Instance.IsPaused()) return false;
        return inputActions.Player.Jump.triggered;
    }
    public static bool IsJumpingPressed()
    {
        if (PauseMenu.Instance.IsPaused()) return false;
        return inputActions.Player.Jump.IsPressed();
    }


    /// <summary>
    /// Each member maps to a fixed binding index that GetAllKeyBinds, RebindBinding and
    /// RestoreToDefaultBinding hard-code separately, so all three must change together.
    /// </summary>
    public enum Binding
    {
        Move_Forward,
        Move_Backward,
        Move_Left,
        Move_Right,
        Jump
    }

    /// <summary>
    /// Builds a new dictionary on each call; Move uses binding indices 1 to 4 (forward, backward,
    /// left, right) and skips index 0, while Jump uses its index 0.
    /// </summary>
    public static Dictionary<Binding, InputBinding> GetAllKeyBinds()
    {
        Dictionary<Binding, InputBinding> dictionary = new Dictionary<Binding, InputBinding>();

        dictionary.Add(Binding.Move_Forward, inputActions.Player.Move.bindings[1]);
        dictionary.Add(Binding.Move_Backward, inputActions.Player.Move.bindings[2]);
        dictionary.Add(Binding.Move_Left, inputActions.Player.Move.bindings[3]);
        dictionary.Add(Binding.Move_Right, inputActions.Player.Move.bindings[4]);
        dictionary.Add(Binding.Jump, inputActions.Player.Jump.bindings[0]);

        return dictionary;
    }

    /// <summary>
    /// Returns as soon as rebinding starts; the new key arrives later in OnComplete, the only place
    /// funcCallback is invoked (with false), and no cancel handler is attached.
    /// </summary>
    public static void RebindBinding(Binding binding, Action<bool> funcCallback)
    {
        // Disables the whole Player map, since the Input System refuses to rebind an action while
        // it is enabled.
        inputActions.Player.Disable();

        InputAction inputAction = null;
        int bindingIndex = 0;

        switch (binding)
        {
            case Binding.Move_Forward:
                bindingIndex = 1;
                inputAction = inputActions.Player.Move;
                break;

            case Binding.Move_Backward:
                bindingIndex = 2;
                inputAction = inputActions.Player.Move;
                break;

            case Binding.Move_Left:
                bindingIndex = 3;
                inputAction = inputActions.Player.Move;
                break;

            case Binding.Move_Right:
                bindingIndex = 4;
                inputAction = inputActions.Player.Move;
                break;

            case Binding.Jump:
                bindingIndex = 0;
                inputAction = inputActions.Player.Jump;
                break;

            // Only reached for integers cast to Binding that match no declared member.
            default:
                throw new ArgumentOutOfRangeException("Invalid binding");
        }

        // With mouse controls excluded, the first other control the player actuates becomes the
        // binding.
        inputAction.PerformInteractiveRebinding(bindingIndex)
            .WithControlsExcluding("Mouse")
            .OnComplete(callback =>
            {
                // The rebinding operation has to be disposed once it finishes to release its
                // resources.
                callback.Dispose();
                // Enables every action in the Player map, which can include actions that Disable
                // had switched off one by one.
                inputActions.Player.Enable();

                // Only this action's overrides are serialized and handed to SaveSystem.
                SaveSystem.SetKeyBindOverride(inputAction.SaveBindingOverridesAsJson());
                funcCallback(false);
            })
            .Start();
    }

    /// <summary>
    /// Unlike RebindBinding this finishes synchronously: the override is removed, the action's
    /// remaining overrides are saved, and the Player map is re-enabled.
    /// </summary>
    public static void RestoreToDefaultBinding(Binding binding)
    {
        inputActions.Player.Disable();

        InputAction inputAction = null;
        int bindingIndex = 0;

        switch (binding)
        {
            case Binding.Move_Forward:
                bindingIndex = 1;
                inputAction = inputActions.Player.Move;
                break;

            case Binding.Move_Backward:
                bindingIndex = 2;
                inputAction = inputActions.Player.Move;
                break;

            case Binding.Move_Left:
                bindingIndex = 3;
                inputAction = inputActions.Player.Move;
                break;

            case Binding.Move_Right:
                bindingIndex = 4;
                inputAction = inputActions.Player.Move;
                break;

            case Binding.Jump:
                bindingIndex = 0;
                inputAction = inputActions.Player.Jump;
                break;

            default:
                throw new ArgumentOutOfRangeException("Invalid binding");
        }

        inputAction.RemoveBindingOverride(bindingIndex);
        SaveSystem.SetKeyBindOverride(inputAction.SaveBindingOverridesAsJson());
        inputActions.Player.Enable();
    }

    /// <summary>
    /// Restores the five bindings one at a time, so the Player map is disabled and re-enabled and
    /// overrides are saved five times.
    /// </summary>
    public static void ResetKeyBinds()
    {
        RestoreToDefaultBinding(Binding.Move_Forward);
        RestoreToDefaultBinding(Binding.Move_Backward);
        RestoreToDefaultBinding(Binding.Move_Left);
        RestoreToDefaultBinding(Binding.Move_Right);
        RestoreToDefaultBinding(Binding.Jump);
    }
}
