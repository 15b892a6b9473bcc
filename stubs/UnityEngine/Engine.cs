// Stand-in for the Unity engine's player loop: the MonoBehaviour lifecycle, coroutines, Instantiate,
// Destroy and scene loads; and the host's part: a frame loop driven by commands typed one a line.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(float at, Object obj)> destroyQueue = new List<(float, Object)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static HashSet<KeyCode> keysNow = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();
        private static int suspended; // above 0 while a scene is built or a copy made: the lifecycle waits
        private static Action sceneBuilder;
        private static Assembly[] scriptAssemblies = new Assembly[0];
        private static bool loadPending, initialized;
        private static long frameCount;
        internal static bool quit;
        internal static GameObject selected;

        public static bool HasQuit => quit;

        /// <summary>The scene's builder, as a scene file would be, and the assemblies of the scripts.</summary>
        public static void RegisterScene(Action builder, params Assembly[] scripts)
        {
            sceneBuilder = builder;
            scriptAssemblies = scripts;
        }

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods once, then builds the scene.</summary>
        public static void Start()
        {
            quit = false;
            if (!initialized)
            {
                initialized = true;
                // Each method with the attribute runs here once, before the first scene is built,
                // whatever load type it asks for; in Unity the default type runs only after the
                // scene has loaded and its objects have received Awake.
                foreach (var m in scriptAssemblies.SelectMany(a => a.GetTypes())
                             .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                             .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
                    Guard(() => m.Invoke(null, null));
            }
            if (!quit) BuildScene();
        }

        /// <summary>Ends everything as the end of the process would, with no script called (tests start again after it).</summary>
        public static void Reset()
        {
            foreach (var o in objects.Cast<Object>().Concat(objects.SelectMany(g => g.components))) o.destroyed = true;
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            loadPending = false; quit = false; selected = null; keysNext.Clear();
        }

        /// <summary>Marks a built hierarchy as an asset (a prefab): out of the scene, no lifecycle.</summary>
        public static T MarkAsset<T>(T prefab) where T : Object
        {
            foreach (var go in Tree(Root(prefab)))
            {
                go.asset = true;
                objects.Remove(go);
                behaviours.RemoveAll(b => b.gameObject == go);
            }
            return prefab;
        }

        internal static void LoadScene() => loadPending = true;
        internal static void Register(GameObject go) => objects.Add(go);

        internal static GameObject Root(Object o)
        {
            var t = o is GameObject g ? g.transform : ((Component)o).transform;
            while (t.parent != null) t = t.parent;
            return t.gameObject;
        }

        private static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        // The behaviours whose activity follows the object's: its own, and those below it that are switched on.
        private static IEnumerable<MonoBehaviour> ActiveBehaviours(GameObject go) =>
            go.components.OfType<MonoBehaviour>().ToList().Concat(go.transform.children.ToList()
                .Where(c => c.gameObject.activeSelf).SelectMany(c => ActiveBehaviours(c.gameObject)));

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (suspended == 0 && c.gameObject.activeInHierarchy) Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.gameObject.asset) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (suspended > 0 || go.asset) return;
            foreach (var mb in ActiveBehaviours(go))
            {
                if (active) Wake(mb);
                else
                {
                    if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
                    StopCoroutines(mb);
                }
            }
        }

        private static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            return m;
        }

        private static void Call(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name);
            // Any message that returns an IEnumerator is run here as a coroutine; Unity allows
            // this for Start but rejects a coroutine Awake or Update with an error instead of
            // running it.
            if (m != null) Guard(() => { if (m.Invoke(mb, null) is IEnumerator e) StartCoroutine(mb, e); });
        }

        /// <summary>Runs an action as the engine runs a script: an exception is logged, and the loop goes on.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine) { startedFrame = frameCount };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner)) c.done = true;
        }

        private static void Step(Coroutine c)
        {
            try
            {
                while (!c.done)
                {
                    if (c.waitUntil != null)
                    {
                        if (!c.waitUntil()) return;
                        c.waitUntil = null;
                    }
                    var top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        c.done = c.stack.Count == 0;
                        continue;
                    }
                    switch (top.Current)
                    {
                        case IEnumerator nested: c.stack.Push(nested); break;
                        case YieldInstruction y: c.waitUntil = y.ready; return;
                        case Coroutine other: c.waitUntil = () => other.done; return;
                        default: return;
                    }
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null) destroyQueue.Add((Time.time + t, obj));
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToList()) Teardown(c, active);
                go.transform.parentT?.children.Remove(go.transform);
                objects.Remove(go);
                go.destroyed = true;
                if (selected == go) selected = null;
            }
            else if (obj is Component c)
            {
                // Any component is removed here, a Transform included, whereas Unity refuses to
                // destroy a Transform and logs an error instead.
                Teardown(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void Teardown(Component c, bool active)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && active && mb.enabled) Call(mb, "OnDisable");
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                StopCoroutines(mb);
            }
            c.destroyed = true;
        }

        internal static IEnumerable<Object> Find(Type type, bool includeInactive) =>
            objects.ToList().Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy))
                .SelectMany(g => g.components.ToList()).Where(c => !c.destroyed && type.IsInstanceOfType(c));

        /// <summary>The first active object named by the path's last name, under objects named by the others.</summary>
        public static GameObject FindByPath(string path)
        {
            var names = path.Split('/');
            return objects.ToList().FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == names[^1]
                                                        && Under(g.transform.parent, names, names.Length - 2));
        }

        private static bool Under(Transform t, string[] names, int i)
        {
            for (; i >= 0; t = t.parent)
            {
                if (t == null) return false;
                if (t.gameObject.name == names[i]) i--;
            }
            return true;
        }

        internal static Object Clone(Object original, Transform parent)
        {
            // Other objects come back as the original itself, not a copy, unlike Unity, where
            // Instantiate of a ScriptableObject or other asset returns a new object.
            if (!(original is GameObject) && !(original is Component)) return original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var src = original is Component oc ? oc.gameObject : (GameObject)original;
            GameObject copy;
            suspended++;
            try
            {
                copy = CopyTree(src, map, pairs);
                copy.name = src.name + "(Clone)";
                foreach (var (s, d) in pairs) CopyFields(s, d, map);
                copy.transform.SetParent(parent);
            }
            finally { suspended--; }
            if (copy.activeInHierarchy)
                foreach (var mb in ActiveBehaviours(copy).ToList()) Wake(mb);
            return (Object)map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name) { activeSelfFlag = src.activeSelfFlag };
            map[src] = dst;
            map[src.transform] = dst.transform;
            pairs.Add((src.transform, dst.transform));
            foreach (var c in src.components.Skip(1))
            {
                var d = dst.AddComponent(c.GetType());
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.transform.children) CopyTree(child.gameObject, map, pairs).transform.SetParent(dst.transform);
            return dst;
        }

        // As Unity's serializer: public and [SerializeField] fields of serializable types.
        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && Serializable(f.FieldType))
                        f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
        }

        /// <summary>
        /// Arrays pass none of these tests, so array fields keep the clone's own defaults, though
        /// Unity's serializer copies them; any struct passes, while Unity needs [Serializable] on a
        /// custom struct.
        /// </summary>
        private static bool Serializable(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
            || (t.IsClass && !t.IsGenericType && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0
                && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null);

        private static object CopyValue(object v, Type type, Dictionary<object, object> map)
        {
            if (v == null)
                return type.IsClass && type != typeof(string) && !typeof(Object).IsAssignableFrom(type) ? Activator.CreateInstance(type, true) : null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (type.IsValueType || v is string) return v;
            var copy = Activator.CreateInstance(v.GetType(), true);
            if (v is IList list)
            {
                var elementType = type.GetGenericArguments()[0];
                foreach (var e in list) ((IList)copy).Add(CopyValue(e, elementType, map));
            }
            else CopyFields(v, copy, map);
            return copy;
        }

        private static void BuildScene()
        {
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.persistent).ToList()) DestroyNow(go);
            int first = behaviours.Count;
            suspended++;
            try { sceneBuilder?.Invoke(); }
            finally { suspended--; }
            foreach (var mb in behaviours.Skip(first).ToList())
                if (mb.gameObject.activeInHierarchy) Wake(mb);
        }

        /// <summary>One frame: Start where due, Update, coroutines, due destroys, a pending scene load.</summary>
        public static void Frame()
        {
            frameCount++;
            float now = (float)clock.Elapsed.TotalSeconds;
            Time.deltaTime = now - Time.time;
            Time.time = now;
            keysNow = keysNext;
            keysNext = new HashSet<KeyCode>();
            foreach (var mb in behaviours.ToList())
                if (Live(mb) && !mb.started) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in behaviours.ToList())
                if (Live(mb) && mb.started) Call(mb, "Update");
            // A coroutine whose owner is disabled or inactive is not advanced here, so disabling a
            // component pauses its coroutines; in Unity they keep running until the GameObject is
            // deactivated or the component destroyed.
            foreach (var c in coroutines.ToList())
                if (!c.done && c.startedFrame != frameCount && Live(c.owner)) Step(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var due in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(due);
                DestroyNow(due.obj);
            }
            if (loadPending && !quit)
            {
                loadPending = false;
                BuildScene();
            }
        }

        private static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        internal static bool KeyDown(KeyCode key) => keysNow.Contains(key);

        internal static void Quit()
        {
            if (quit) return;
            foreach (var mb in behaviours.ToList()) if (mb.awoken) Call(mb, "OnApplicationQuit");
            quit = true;
            Guard(Application.RaiseQuitting);
        }

        /// <summary>The host: builds the scene, then runs frames and the commands read from input until Quit.</summary>
        public static void Run(TextReader input)
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();
            Start();
            float resumeAt = 0;
            while (!quit)
            {
                if (Time.time >= resumeAt && lines.TryTake(out var line))
                {
                    Console.WriteLine("> " + line);
                    resumeAt = Time.time + Command(line);
                }
                Frame();
                Thread.Sleep(10);
            }
        }

        /// <summary>Carries out one typed command; returns the seconds to wait before the next.</summary>
        public static float Command(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return 0;
            string target = words.Length > 1 ? words[1] : "", rest = words.Length > 2 ? words[2] : "";
            switch (words[0])
            {
                case "wait": return float.Parse(target, System.Globalization.CultureInfo.InvariantCulture);
                case "show": Console.Write(Show()); return 0;
                case "quit": Application.Quit(); return 0;
                case "key": keysNext.Add(Enum.Parse<KeyCode>(target)); return 0;
            }
            var go = FindByPath(target);
            if (go == null)
            {
                Console.WriteLine("no active object " + target);
                return 0;
            }
            Guard(() =>
            {
                switch (words[0])
                {
                    case "type":
                        var field = go.GetComponent<TMP_InputField>();
                        field.Select();
                        field.text = rest;
                        break;
                    case "click":
                        var button = go.GetComponent<Button>();
                        if (button.interactable) button.onClick.Invoke();
                        else Console.WriteLine(target + " is not interactable");
                        break;
                    case "toggle":
                        var toggle = go.GetComponent<Toggle>();
                        toggle.isOn = !toggle.isOn;
                        break;
                    case "choose":
                        go.GetComponent<TMP_Dropdown>().value = int.Parse(rest);
                        break;
                    case "slide":
                        var slider = go.GetComponent<Slider>();
                        var trigger = go.GetComponent<EventTrigger>();
                        trigger?.Raise(EventTriggerType.PointerDown);
                        trigger?.Raise(EventTriggerType.BeginDrag);
                        slider.value = float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
                        trigger?.Raise(EventTriggerType.EndDrag);
                        trigger?.Raise(EventTriggerType.PointerUp);
                        break;
                    default:
                        Console.WriteLine("unknown command " + words[0]);
                        break;
                }
            });
            return 0;
        }

        /// <summary>The stand-in for the screen: each active object with what it shows.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var root in objects.Where(g => g.transform.parent == null && g.activeSelf).ToList()) Show(root, 0, sb);
            return sb.ToString();
        }

        private static void Show(GameObject go, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (var c in go.components) sb.Append(Describe(c));
            sb.AppendLine();
            foreach (var child in go.transform.children.Where(c => c.gameObject.activeSelf)) Show(child.gameObject, depth + 1, sb);
        }

        private static string Describe(Component c)
        {
            switch (c)
            {
                case TMP_InputField f: return " [input \"" + (f.contentType == TMP_InputField.ContentType.Password ? new string('*', f.text.Length) : f.text) + "\"]";
                case TMP_Text t: return " [\"" + t.text + "\" " + t.color + "]";
                case Image i: return " [image " + (i.sprite == null ? "none" : i.sprite.name) + " " + i.color + (i.fillAmount < 1 ? " fill " + i.fillAmount.ToString("0.00") : "") + "]";
                case RawImage r: return " [video " + (r.texture == null ? "none" : r.texture.name) + "]";
                case Button b: return b.interactable ? " [button]" : " [button, not interactable]";
                case Toggle t: return " [toggle " + (t.isOn ? "on" : "off") + "]";
                case Slider s: return " [slider " + s.value.ToString("0.##") + " of " + s.maxValue.ToString("0.##") + "]";
                case TMP_Dropdown d: return " [dropdown " + d.value + (d.value >= 0 && d.value < d.options.Count ? " " + d.options[d.value].text : "") + "]";
                case Camera cam: return " [camera " + cam.backgroundColor + "]";
                default: return "";
            }
        }
    }
}
