// Stands in for Unity's Input System: actions with their bindings, interactive rebinding, binding overrides as JSON,
// and the host's keyboard and mouse (InputState), whose changes reach the actions at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputBinding
    {
        public string name, path, overridePath;
        public bool isComposite;
        public string effectivePath => overridePath ?? path;

        public string ToDisplayString()
        {
            string control = effectivePath.Substring(effectivePath.LastIndexOf('/') + 1);
            return char.ToUpper(control[0]) + control.Substring(1);
        }
    }

    public interface IInputActionCollection2 : IEnumerable<InputAction> { }

    public class InputAction
    {
        /// <summary>
        /// Carries nothing in this stub, while Unity's context gives the action, control, phase and
        /// value.
        /// </summary>
        public struct CallbackContext { }
        public struct CompositeSyntax
        {
            internal InputAction action;
            public CompositeSyntax With(string name, string binding)
            {
                action.bindingList.Add(new InputBinding { name = name, path = binding });
                return this;
            }
        }

        public readonly string name;
        private readonly List<InputBinding> bindingList = new List<InputBinding>();
        private Vector2 value;
        private int performedFrame = -1;
        public event Action<CallbackContext> performed, canceled;
        public IReadOnlyList<InputBinding> bindings => bindingList;
        public bool enabled { get; private set; }
        public bool triggered => enabled && performedFrame == Time.frameCount;

        public InputAction(string name = null, string binding = null)
        {
            this.name = name;
            if (binding != null) AddBinding(binding);
            InputState.actions.Add(this);
        }
        public void AddBinding(string path) => bindingList.Add(new InputBinding { path = path });
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            bindingList.Add(new InputBinding { path = composite, isComposite = true });
            return new CompositeSyntax { action = this };
        }

        public void Enable() => enabled = true;
        /// <summary>
        /// Clears the value without raising canceled, unlike Unity, where disabling an action in
        /// progress cancels it.
        /// </summary>
        public void Disable() { enabled = false; value = Vector2.zero; }
        /// <summary>
        /// Unboxes the stored Vector2, so any T other than Vector2 throws InvalidCastException
        /// here; Unity's ReadValue&lt;float&gt; on a button returns its 0 or 1.
        /// </summary>
        public T ReadValue<T>() where T : struct => (T)(object)value;
        public bool IsPressed() => enabled && bindingList.Any(b => InputState.held.Contains(b.effectivePath));

        private bool IsBound(string path) => bindingList.Any(b => !b.isComposite && b.effectivePath == path);
        private bool Held(string part) => bindingList.Any(b => b.name == part && InputState.held.Contains(b.effectivePath));

        // A button is performed on press and canceled on release; a composite when its value leaves or returns to zero;
        // the mouse delta lasts one frame.
        internal void OnControl(string path, Vector2 delta)
        {
            if (!enabled || !IsBound(path)) return;
            Vector2 old = value;
            if (path == InputState.MouseDelta) value = delta;
            else if (bindingList[0].isComposite) value = new Vector2((Held("right") ? 1 : 0) - (Held("left") ? 1 : 0), (Held("up") ? 1 : 0) - (Held("down") ? 1 : 0));
            else value = new Vector2(InputState.held.Contains(path) ? 1 : 0, 0);
            if (value != Vector2.zero && value != old)
            {
                performedFrame = Time.frameCount;
                performed?.Invoke(new CallbackContext());
            }
            else if (value == Vector2.zero && old != Vector2.zero) canceled?.Invoke(new CallbackContext());
        }

        public RebindingOperation PerformInteractiveRebinding(int bindingIndex) => new RebindingOperation { action = this, bindingIndex = bindingIndex };
        public void RemoveBindingOverride(int bindingIndex) => bindingList[bindingIndex].overridePath = null;

        public string SaveBindingOverridesAsJson() => JsonSerializer.Serialize(new
        {
            bindings = bindingList.Select((b, i) => new { action = name, index = i, path = b.overridePath }).Where(b => b.path != null)
        });

        internal void LoadOverride(int index, string path) => bindingList[index].overridePath = path;

        public class RebindingOperation : IDisposable
        {
            internal InputAction action;
            internal int bindingIndex;
            private readonly List<string> excluded = new List<string>();
            private Action<RebindingOperation> onComplete;

            public RebindingOperation WithControlsExcluding(string path) { excluded.Add(path); return this; }
            public RebindingOperation OnComplete(Action<RebindingOperation> callback) { onComplete = callback; return this; }
            public RebindingOperation Start() { InputState.rebinding = this; return this; }
            public void Dispose() { if (InputState.rebinding == this) InputState.rebinding = null; }

            // Waits for the next control that it does not exclude.
            internal bool TryComplete(string path)
            {
                if (excluded.Any(path.Contains)) return false;
                InputState.rebinding = null;
                action.bindingList[bindingIndex].overridePath = path;
                onComplete?.Invoke(this);
                return true;
            }
        }
    }

    public static class InputActionRebindingExtensions
    {
        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (removeExisting) foreach (InputAction action in actions) for (int i = 0; i < action.bindings.Count; i++) action.RemoveBindingOverride(i);
            if (string.IsNullOrEmpty(json)) return;
            foreach (JsonElement binding in JsonDocument.Parse(json).RootElement.GetProperty("bindings").EnumerateArray())
            {
                InputAction action = actions.FirstOrDefault(a => a.name == binding.GetProperty("action").GetString());
                action?.LoadOverride(binding.GetProperty("index").GetInt32(), binding.GetProperty("path").GetString());
            }
        }
    }

    // The host's keyboard and mouse: controls are pressed and released by path, such as <Keyboard>/w or <Mouse>/leftButton.
    public static class InputState
    {
        public const string MouseDelta = "<Mouse>/delta";
        internal static readonly HashSet<string> held = new HashSet<string>();
        internal static readonly List<InputAction> actions = new List<InputAction>();
        internal static InputAction.RebindingOperation rebinding;
        private static readonly Queue<(string path, bool down)> queue = new Queue<(string, bool)>();
        private static Vector2 mouseDelta;

        public static void Press(string path) => queue.Enqueue((path, true));
        public static void Release(string path) => queue.Enqueue((path, false));
        public static void MoveMouse(float x, float y) { mouseDelta.x += x; mouseDelta.y += y; }

        internal static void Reset()
        {
            held.Clear();
            actions.Clear();
            queue.Clear();
            rebinding = null;
            mouseDelta = Vector2.zero;
        }

        internal static void Update()
        {
            Vector2 delta = mouseDelta;
            mouseDelta = Vector2.zero;
            Notify(MouseDelta, delta);
            while (queue.Count > 0)
            {
                (string path, bool down) = queue.Dequeue();
                if (down && rebinding != null && rebinding.TryComplete(path)) continue;
                if (down ? !held.Add(path) : !held.Remove(path)) continue;
                Notify(path, Vector2.zero);
            }
        }

        private static void Notify(string path, Vector2 delta)
        {
            foreach (InputAction action in actions.ToArray())
            {
                try { action.OnControl(path, delta); }
                catch (Exception e) { Engine.LogException(e); }
            }
        }
    }
}
