// Stand-in for the Unity engine: input set by the host, time, logging, quitting, camera, animator, sprite and attributes. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        A,
        D,
        E,
        Q,
        S,
        W,
        Escape
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static bool leftButtonHeld;

        // Set by the host, in screen pixels.
        public static Vector3 mousePosition { get; set; }

        // True in the first frame the key is held.
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        /// <summary>
        /// Any name other than "Horizontal" reads W and S, and arrow keys are ignored; Unity throws
        /// for an axis that is not set up.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axisName == "Horizontal"
            ? Axis(KeyCode.D, KeyCode.A)
            : Axis(KeyCode.W, KeyCode.S);

        private static float Axis(KeyCode positive, KeyCode negative) =>
            (held.Contains(positive) ? 1f : 0f) - (held.Contains(negative) ? 1f : 0f);

        public static bool GetMouseButton(int button) => button == 0 && leftButtonHeld;

        // Host calls: hold or let go of a key or of the left mouse button.
        public static void SetKey(KeyCode key, bool down)
        {
            if (!down)
            {
                held.Remove(key);
            }
            else if (held.Add(key))
            {
                pressed.Add(key);
            }
        }

        public static void SetMouseButton(bool down)
        {
            leftButtonHeld = down;
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            pressed.Clear();
            leftButtonHeld = false;
        }
    }

    // A frame is 0.02 seconds.
    public static class Time
    {
        public static float timeScale = 1f;

        public static float fixedDeltaTime => 0.02f;

        public static float deltaTime => 0.02f * timeScale;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            // Only raises the quitting event; nothing ends the program, whereas Unity closes the
            // player.
            quitting?.Invoke();
        }
    }

    // Editor only: draws nothing.
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    // Orthographic, size 5, on a 1920 x 1080 screen.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// Does not check that the camera is enabled; Unity returns the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        private float PixelsPerUnit => 1080f / (2f * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x * PixelsPerUnit + 960f, offset.y * PixelsPerUnit + 540f, offset.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + new Vector3((position.x - 960f) / PixelsPerUnit,
                (position.y - 540f) / PixelsPerUnit, position.z);
        }
    }

    // Keeps its parameters; plays nothing.
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name) => parameters.TryGetValue(name, out bool value) && value;

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}
