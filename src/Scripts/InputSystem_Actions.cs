/*
 * Declares the game's input actions in two groups with their default bindings; Move is a W, A, S,
 * D composite. Enumerating the collection yields Player's actions and then Debug's, which is the
 * set that loading binding overrides searches by action name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem;

// The class that Unity generates from the project's input actions, in its plainest form.
public class InputSystem_Actions : IInputActionCollection2
{
    public readonly PlayerActions Player = new PlayerActions();
    public readonly DebugActions Debug = new DebugActions();

    public class PlayerActions
    {
        public readonly InputAction Move = new InputAction("Move");
        public readonly InputAction Look = new InputAction("Look", binding: "<Mouse>/delta");
        public readonly InputAction Jump = new InputAction("Jump", binding: "<Keyboard>/space");
        public readonly InputAction Attack = new InputAction("Attack", binding: "<Mouse>/leftButton");
        public readonly InputAction Interact = new InputAction("Interact", binding: "<Keyboard>/e");
        /// <summary>
        /// Escape pauses.
        /// </summary>
        public readonly InputAction PauseTMP = new InputAction("PauseTMP", binding: "<Keyboard>/escape");

        public PlayerActions()
        {
            // Move's bindings are the composite at index 0, then up 1, down 2, left 3 and right 4,
            // so rebinding a direction uses indices 1 to 4.
            Move.AddCompositeBinding("2DVector")
                .With("up", "<Keyboard>/w")
                .With("down", "<Keyboard>/s")
                .With("left", "<Keyboard>/a")
                .With("right", "<Keyboard>/d");
        }

        /// <summary>
        /// Builds a new array on each call; Enable, Disable and the enumerator all go through it.
        /// </summary>
        public IEnumerable<InputAction> Actions => new[] { Move, Look, Jump, Attack, Interact, PauseTMP };
        public void Enable() { foreach (InputAction action in Actions) action.Enable(); }
        public void Disable() { foreach (InputAction action in Actions) action.Disable(); }
    }

    public class DebugActions
    {
        public readonly InputAction TimeSlowTMP = new InputAction("TimeSlowTMP", binding: "<Keyboard>/t");
        public readonly InputAction EnemyMove = new InputAction("EnemyMove", binding: "<Keyboard>/m");

        public IEnumerable<InputAction> Actions => new[] { TimeSlowTMP, EnemyMove };
        public void Enable() { foreach (InputAction action in Actions) action.Enable(); }
        public void Disable() { foreach (InputAction action in Actions) action.Disable(); }
    }

    /// <summary>
    /// Player's six actions come first, then Debug's two.
    /// </summary>
    public IEnumerator<InputAction> GetEnumerator()
    {
        foreach (InputAction action in Player.Actions) yield return action;
        foreach (InputAction action in Debug.Actions) yield return action;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
