// Stand-in for the Unity engine's player loop, time, screen and input, and the host controls
// (Host.Step, Host.Clear, Input.SetButton, Input.SetTouches) that the example and tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float resumeAt)> coroutines =
            new List<(MonoBehaviour, IEnumerator, float)>();

        // One frame: Start where due, physics triggers, Update, coroutines, LateUpdate, then time moves on.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (var b in Running()) if (!b.started) { b.started = true; Call(b, "Start"); }
            // Physics steps exactly once per frame whatever deltaTime is, whereas Unity steps it
            // on a fixed timestep, zero or several times a frame.
            Physics.Step();
            foreach (var b in Running()) if (b.started) Call(b, "Update");
            foreach (var c in coroutines.ToArray())
            {
                if (!coroutines.Contains(c) || c.resumeAt > Time.time) continue;
                coroutines.Remove(c);
                if (IsRunning(c.owner)) Resume(c.owner, c.routine);
            }
            foreach (var b in Running()) if (b.started) Call(b, "LateUpdate");
            Time.time += deltaTime;
            Input.EndFrame();
        }

        // Empties the scene and resets time, screen and input.
        public static void Clear()
        {
            foreach (var o in objects.Where(o => o.transform.parent == null).ToArray()) Destroy(o);
            coroutines.Clear();
            Time.time = Time.deltaTime = 0;
            Screen.width = 800;
            Screen.height = 600;
            Input.Reset();
        }

        static bool IsRunning(MonoBehaviour b) => !b.destroyed && b.enabledCalled && b.gameObject.activeInHierarchy;
        static IEnumerable<MonoBehaviour> Running() =>
            objects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>().ToArray()).Where(IsRunning);

        // As Unity's serializer does: public and [SerializeField] arrays and lists start empty.
        internal static void Serialize(Component c)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    bool list = f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
                    if (serialized && list && f.GetValue(c) == null)
                        f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
                }
        }

        internal static void Enable(Component c)
        {
            if (!(c is MonoBehaviour b) || b.enabledCalled || b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            b.enabledCalled = true;
            Call(b, "OnEnable");
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour b && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (active == wasActive) return;
            foreach (var c in go.components.ToArray())
                if (active == go.activeInHierarchy) { if (active) Enable(c); else Disable(c); }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, wasActive);
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) Destroy(child.gameObject);
                foreach (var c in go.components.ToArray()) Destroy(c);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                Disable(c);
                if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                c.destroyed = true;
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // A copy at the scene root, with its components and children; it starts once it is whole.
        internal static GameObject Instantiate(GameObject original)
        {
            GameObject copy = Copy(original, null);
            copy.name = original.name + "(Clone)";
            copy.SetActive(original.activeSelf);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(false);
            if (parent != null) copy.transform.parent = parent;
            Transform from = original.transform, to = copy.transform;
            to.localPosition = parent == null ? from.position : from.localPosition;
            to.localRotation = parent == null ? from.rotation : from.localRotation;
            to.localScale = parent == null ? from.lossyScale : from.localScale;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, private unserialised ones too, and shares
                // lists, arrays and references to the original's objects. Unity instead copies
                // serialised data and remaps references inside the cloned hierarchy.
                var k = (Component)c.Copy();
                k.gameObject = copy;
                if (k is MonoBehaviour b) b.awoken = b.enabledCalled = b.started = false;
                copy.components.Add(k);
            }
            foreach (var child in from.children)
                Copy(child.gameObject, to).SetActive(child.gameObject.activeSelf);
            return copy;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) => Resume(owner, routine);

        static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (!routine.MoveNext()) return;
            // Only WaitForSeconds delays a coroutine here; any other yielded value, a nested
            // IEnumerator included, resumes it the next frame, where Unity waits for the nested
            // routine to finish.
            float wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
            coroutines.Add((owner, routine, Time.time + wait));
        }

        internal static void SendMessage(GameObject go, string methodName, object value)
        {
            bool received = false;
            // The message is sent even to an inactive object, and a missing receiver is only
            // logged, whereas Unity skips inactive objects and reports a missing receiver as an
            // error.
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                received |= Call(b, methodName, value);
            if (!received) Debug.Log("SendMessage " + methodName + " has no receiver");
        }

        // Calls a message by name, private ones and those of base classes included.
        static bool Call(MonoBehaviour b, string methodName, params object[] args)
        {
            for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && Fits(m.GetParameters(), args));
                if (method == null) continue;
                // An exception from a message leaves Host.Step and ends the frame, whereas Unity
                // logs it and carries on.
                try { method.Invoke(b, args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parameter counts must match exactly, so a value sent to a receiver with no parameters
        /// skips that receiver, while Unity calls it.
        /// </summary>
        static bool Fits(ParameterInfo[] ps, object[] args) =>
            ps.Length == args.Length && ps.Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(x => x);

        internal static void SendTrigger(GameObject go, Collider other)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                if (IsRunning(b)) Call(b, "OnTriggerEnter", other);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width = 800, height = 600;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
        static Touch[] touches = new Touch[0];

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        /// <summary>
        /// Any button name is accepted, whereas Unity throws for a button not set up in the input
        /// settings.
        /// </summary>
        public static bool GetButtonDown(string button) => held.Contains(button) && !heldBefore.Contains(button);
        public static bool GetButtonUp(string button) => !held.Contains(button) && heldBefore.Contains(button);

        // Host: a button is held from this frame on, or let go.
        public static void SetButton(string button, bool down)
        {
            if (down) held.Add(button); else held.Remove(button);
        }

        // Host: the touches of the next frame.
        public static void SetTouches(params Touch[] frameTouches) => touches = frameTouches;

        internal static void EndFrame()
        {
            heldBefore.Clear();
            heldBefore.UnionWith(held);
            touches = new Touch[0];
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    // Not a renderer: draws nothing.
    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
