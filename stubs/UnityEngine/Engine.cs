// Stand-in for the engine's player loop: the host's part of running a scene. It sends the scripts
// their messages (Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate,
// OnApplicationPause, OnApplicationQuit) in script execution order, runs coroutines and tweens,
// and takes the input a phone would give, frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
        static bool loaded;
        static int nextFingerId = 100;

        /// <summary>Exceptions thrown by scripts, logged and passed over as the engine does.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        public static IReadOnlyList<GameObject> Roots { get { return roots; } }

        /// <summary>Activates the scene built so far: Awake and OnEnable in execution order.</summary>
        public static void Load()
        {
            loaded = true;
            var components = new List<Component>();
            foreach (GameObject root in roots.ToList()) CollectActive(root, components);
            Activate(components);
        }

        /// <summary>Deactivates and forgets every object, tween and input, so a new scene can be built.</summary>
        public static void Unload()
        {
            foreach (GameObject root in roots.ToList()) root.SetActive(false);
            roots.Clear();
            coroutines.Clear();
            DG.Tweening.DOTween.Clear();
            Input.Reset();
            loaded = false;
        }

        /// <summary>One frame of 1 / Application.targetFrameRate seconds (60 frames a second when unset).</summary>
        public static void Frame()
        {
            int frameRate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            // Each frame advances time by this fixed step, whereas the engine measures how long
            // the frame really took.
            Time.deltaTime = 1f / frameRate;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            List<Component> scripts = ActiveScripts();
            foreach (Component script in scripts)
            {
                if (IsRunning(script) && !script.started)
                {
                    script.started = true;
                    Send(script, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, whereas the engine runs it on its own
            // fixed timestep, which can mean no calls or several calls in a single frame.
            SendToStarted(scripts, "FixedUpdate");
            SendToStarted(scripts, "Update");
            RunCoroutines(false);
            try
            {
                DG.Tweening.DOTween.Update(Time.deltaTime);
            }
            catch (Exception e)
            {
                Report(e);
            }
            SendToStarted(ActiveScripts(), "LateUpdate");
            RunCoroutines(true);
            Input.NextFrame();
        }

        /// <summary>Runs frames until that much game time has passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds - 1e-4f;
            while (Time.time < end) Frame();
        }

        /// <summary>Finger id goes down at, or moves to, screen pixel (x, y); one frame runs.</summary>
        public static void Touch(int fingerId, float x, float y)
        {
            Input.SetTouch(fingerId, new Vector2(x, y));
            Frame();
        }

        /// <summary>Finger id lifts: its touch ends this frame and is gone after it.</summary>
        public static void Lift(int fingerId)
        {
            Input.EndTouch(fingerId);
            Frame();
        }

        /// <summary>A finger down and up again at (x, y) within a tenth of a second.</summary>
        public static void Tap(float x, float y)
        {
            int fingerId = nextFingerId++;
            Touch(fingerId, x, y);
            Lift(fingerId);
        }

        /// <summary>The key goes down for one frame and comes up the next.</summary>
        public static void Key(KeyCode key)
        {
            Input.PressKey(key);
            Frame();
            Input.ReleaseKey(key);
            Frame();
        }

        /// <summary>
        /// A pointer enters, presses, releases, clicks and leaves the object; nothing reaches it while
        /// the scene's EventSystem is disabled. One frame runs after.
        /// </summary>
        public static bool Click(GameObject target)
        {
            EventSystem eventSystem = null;
            foreach (Component script in ActiveScripts())
            {
                if (script is EventSystem) eventSystem = (EventSystem)script;
            }
            // No raycast and no screen position are used. The target gets every pointer event
            // whenever an enabled EventSystem exists and the target is active, even if something
            // else on screen covers it.
            bool reached = eventSystem != null && eventSystem.enabled && target.activeInHierarchy;
            if (reached)
            {
                var data = new PointerEventData();
                foreach (var handler in target.GetComponentsOf<IPointerEnterHandler>()) handler.OnPointerEnter(data);
                data.pointerPress = target;
                foreach (var handler in target.GetComponentsOf<IPointerDownHandler>()) handler.OnPointerDown(data);
                foreach (var handler in target.GetComponentsOf<IPointerUpHandler>()) handler.OnPointerUp(data);
                foreach (var handler in target.GetComponentsOf<IPointerClickHandler>()) handler.OnPointerClick(data);
                data.pointerPress = null;
                foreach (var handler in target.GetComponentsOf<IPointerExitHandler>()) handler.OnPointerExit(data);
            }
            Frame();
            return reached;
        }

        static T[] GetComponentsOf<T>(this GameObject gameObject) where T : class
        {
            return gameObject.components.OfType<T>().ToArray();
        }

        /// <summary>The app leaves (true) or comes back (false): OnApplicationPause to every active script.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (Component script in ActiveScripts())
            {
                MethodInfo method = Message(script.GetType(), "OnApplicationPause");
                if (method == null) continue;
                Invoke(script, method, method.GetParameters().Length == 1 ? new object[] { paused } : null);
            }
            Frame();
        }

        /// <summary>OnApplicationQuit to every active script, then the prefs are written.</summary>
        public static void Quit()
        {
            foreach (Component script in ActiveScripts()) Send(script, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        internal static void HierarchyChanged(GameObject gameObject, bool wasActive)
        {
            if (!loaded) return;
            bool isActive = gameObject.activeInHierarchy;
            if (isActive == wasActive) return;
            var components = new List<Component>();
            if (isActive)
            {
                CollectActive(gameObject, components);
                Activate(components);
            }
            else
            {
                CollectAll(gameObject, components);
                foreach (Component component in Ordered(components))
                {
                    if (!component.enabledState) continue;
                    component.enabledState = false;
                    Send(component, "OnDisable");
                }
                coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!loaded || !behaviour.awoken || !behaviour.gameObject.activeInHierarchy) return;
            if (behaviour.enabled && !behaviour.enabledState)
            {
                behaviour.enabledState = true;
                Send(behaviour, "OnEnable");
            }
            else if (!behaviour.enabled && behaviour.enabledState)
            {
                behaviour.enabledState = false;
                Send(behaviour, "OnDisable");
            }
        }

        /// <summary>Awake once, then OnEnable, component by component in execution order.</summary>
        internal static void Activate(List<Component> components)
        {
            if (!loaded) return;
            foreach (Component component in Ordered(components))
            {
                if (!component.gameObject.activeInHierarchy) continue;
                if (!component.awoken)
                {
                    component.awoken = true;
                    Send(component, "Awake");
                }
                var behaviour = component as Behaviour;
                if ((behaviour == null || behaviour.enabled) && !component.enabledState && component.gameObject.activeInHierarchy)
                {
                    component.enabledState = true;
                    Send(component, "OnEnable");
                }
            }
        }

        internal static void StartCoroutine(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
            Step(coroutine);
        }

        internal static void StopCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (coroutine.owner == owner && coroutine.routine == routine) coroutine.done = true;
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Report(Exception e)
        {
            // Exceptions go only to errors and standard error, not to
            // Application.logMessageReceived, which in the engine also receives logged exceptions.
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            errors.Add(e);
            Console.Error.WriteLine("[exception] " + e);
        }

        static void RunCoroutines(bool atEndOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.done || coroutine.atEndOfFrame != atEndOfFrame) continue;
                if (!coroutine.owner.gameObject.activeInHierarchy) continue;
                Step(coroutine);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine coroutine)
        {
            try
            {
                if (coroutine.routine.MoveNext())
                {
                    // WaitForEndOfFrame is the only yield value treated specially. Any other
                    // yielded value, including a nested coroutine or a wait for seconds, resumes
                    // the coroutine on the next frame, whereas the engine waits until that
                    // condition is met.
                    coroutine.atEndOfFrame = coroutine.routine.Current is WaitForEndOfFrame;
                }
                else
                {
                    coroutine.done = true;
                }
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Report(e);
            }
        }

        static void SendToStarted(List<Component> scripts, string message)
        {
            foreach (Component script in scripts)
            {
                if (script.started && IsRunning(script)) Send(script, message);
            }
        }

        static bool IsRunning(Component component)
        {
            var behaviour = component as Behaviour;
            return component.enabledState && (behaviour == null || behaviour.enabled) && component.gameObject.activeInHierarchy;
        }

        /// <summary>The scripts of the active objects, in execution order.</summary>
        static List<Component> ActiveScripts()
        {
            var components = new List<Component>();
            foreach (GameObject root in roots.ToList()) CollectActive(root, components);
            return Ordered(components).Where(c => c is MonoBehaviour).ToList();
        }

        /// <summary>[DefaultExecutionOrder] first, lower first; then the scene's order.</summary>
        static List<Component> Ordered(List<Component> components)
        {
            return components.OrderBy(c => ExecutionOrder(c.GetType())).ToList();
        }

        static int ExecutionOrder(Type type)
        {
            var attribute = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder));
            return attribute == null ? 0 : attribute.order;
        }

        static void CollectActive(GameObject gameObject, List<Component> components)
        {
            if (!gameObject.activeSelf) return;
            components.AddRange(gameObject.components);
            foreach (Transform child in gameObject.transform.children.ToList()) CollectActive(child.gameObject, components);
        }

        static void CollectAll(GameObject gameObject, List<Component> components)
        {
            components.AddRange(gameObject.components);
            foreach (Transform child in gameObject.transform.children.ToList()) CollectAll(child.gameObject, components);
        }

        static void Send(Component component, string message)
        {
            MethodInfo method = Message(component.GetType(), message);
            if (method != null) Invoke(component, method, null);
        }

        static void Invoke(Component component, MethodInfo method, object[] arguments)
        {
            try
            {
                method.Invoke(component, arguments);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>The script's method of that name, whatever its access, or null.</summary>
        static MethodInfo Message(Type type, string message)
        {
            string key = type.FullName + "." + message;
            MethodInfo method;
            if (messageCache.TryGetValue(key, out method)) return method;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
            }
            messageCache[key] = method;
            return method;
        }
    }
}
