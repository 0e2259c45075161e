// Stand-in for the Unity engine: the input system's player actions (their values are set by the
// host) and the cursor.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        Vector2 value;

        public TValue ReadValue<TValue>() where TValue : struct =>
            typeof(TValue) == typeof(float) ? (TValue)(object)value.x : value is TValue v ? v : default;

        // Host side: what the device gives now.
        public void Set(float x, float y = 0) => value = new Vector2(x, y);
    }

    public class InputActionAsset : ScriptableObject
    {
        readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();

        public InputAction this[string actionNameOrId] =>
            actions.TryGetValue(actionNameOrId, out var a) ? a : actions[actionNameOrId] = new InputAction();
    }

    public class PlayerInput : MonoBehaviour
    {
        InputActionAsset m_Actions;

        public InputActionAsset actions
        {
            get { return m_Actions ??= new InputActionAsset(); }
            set { m_Actions = value; }
        }
    }
}
