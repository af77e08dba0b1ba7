// Stand-in for the Unity engine (not rebuilt): the frame loop and life cycle (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy, OnApplicationPause), coroutines, Destroy, Instantiate, scenes as
// lists of root scripts, and the inspector's replacement that fills the serialized fields of the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Length of a serialized array field that has no initializer (and of an empty list field).</summary>
        public const int SerializedArrayLength = 6;
        /// <summary>A script's GameObject field of one of these names holds the script's visible part:
        /// the other filled fields are built under it.</summary>
        static readonly string[] PageFieldNames = { "pageGameObject", "pageObject", "loadingPage" };
        /// <summary>A field of one of these names is the hidden place where a page parks its pooled rows: it is
        /// built inactive.</summary>
        static readonly string[] HiddenFieldNames = { "recycle" };

        /// <summary>Simulated length of one frame, in seconds.</summary>
        public static float FrameTime = 1f / 30f;
        /// <summary>
        /// Unset or unparsable UNITY_PLATFORM gives LinuxPlayer (parsing ignores case); Unity
        /// reports the platform it actually runs on.
        /// </summary>
        public static RuntimePlatform Platform = ParsePlatform(Environment.GetEnvironmentVariable("UNITY_PLATFORM"));
        public static string PersistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Path.GetTempPath(), "game-persistent");
        public static string ProjectRoot = Environment.GetEnvironmentVariable("UNITY_PROJECT_ROOT") ?? FindProjectRoot();
        /// <summary>Exceptions thrown by scripts, logged as Unity does and kept here.</summary>
        public static List<Exception> Exceptions = new List<Exception>();

        static List<GameObject> roots = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Object> pendingDestroy = new List<Object>();
        static Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]>();
        static Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static int suspend;

        static RuntimePlatform ParsePlatform(string text)
        {
            RuntimePlatform p;
            return Enum.TryParse(text, true, out p) ? p : RuntimePlatform.LinuxPlayer;
        }

        static string FindProjectRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources"))) return dir.FullName;
            return Directory.GetCurrentDirectory();
        }

        internal static IEnumerable<GameObject> Roots { get { return roots; } }

        /// <summary>Every object of the running scenes, parents before children, in hierarchy order.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                yield return go;
                for (int i = go.transform.children.Count - 1; i >= 0; i--) stack.Push(go.transform.children[i].gameObject);
            }
        }

        internal static void AddRoot(GameObject go) { if (!go.isTemplate && !roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        // ---------------------------------------------------------------- scenes and the frame loop

        /// <summary>Names the root scripts that make up a scene; Application.LoadLevelAdditive builds them.</summary>
        public static void RegisterScene(string name, params Type[] rootScripts) { scenes[name] = rootScripts; }

        public static void LoadScene(string name)
        {
            Type[] rootScripts;
            if (!scenes.TryGetValue(name, out rootScripts))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not listed");
                return;
            }
            var built = new List<GameObject>();
            // suspend holds back Awake and OnEnable until every root script and its filled fields
            // exist, so Awake can already see the whole scene.
            suspend++;
            try
            {
                foreach (var type in rootScripts)
                {
                    var go = new GameObject(type.Name);
                    var script = AddComponent(go, type, false);
                    // Unity takes field references from the scene file; here each null object
                    // field of a root script gets a freshly made child instead.
                    if (script is MonoBehaviour mb && IsGameType(type)) Fill(mb, new HashSet<Type> { type });
                    built.Add(go);
                }
            }
            finally { suspend--; }
            foreach (var go in built) Activate(go);
        }

        /// <summary>Runs one frame: Start of new scripts, Update, coroutines, LateUpdate, then destruction.</summary>
        public static void Frame()
        {
            // The loop runs only Start, Update, coroutines and LateUpdate, with no FixedUpdate or
            // OnGUI, and the clock advances by FrameTime rather than by real time.
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            // realtimeSinceStartup moves by FrameTime each frame and ignores timeScale, so it
            // follows simulated frames rather than the wall clock, unlike Unity.
            Time.realtimeSinceStartup += FrameTime;

            foreach (var b in behaviours.ToArray())
            {
                if (b.started || !b.awoken || b.destroyed || !b.isActiveAndEnabled) continue;
                b.started = true;
                var result = Call(b, "Start");
                if (result is IEnumerator routine) StartCoroutine(b, routine);
            }
            RunPhase("Update");
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                if (c.Ready()) Step(c);
            }
            RunPhase("LateUpdate");
            // The loop repeats because an OnDestroy may queue further objects; those are also
            // destroyed before this frame ends.
            while (pendingDestroy.Count > 0)
            {
                var pending = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in pending) DestroyNow(o);
            }
        }

        static void RunPhase(string method)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, method);
        }

        /// <summary>Sends OnApplicationPause to every awake script, as a device does when the game leaves or
        /// returns to the foreground.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (var b in behaviours.ToArray())
                if (b.awoken && !b.destroyed) Call(b, "OnApplicationPause", paused);
        }

        /// <summary>Ends the running game: OnApplicationQuit, every object destroyed, and the static state of
        /// the stand-ins and of the given assemblies set back to its initial values.</summary>
        public static void Reset(params Assembly[] gameAssemblies)
        {
            foreach (var b in behaviours.ToArray())
                if (b.awoken && !b.destroyed) Call(b, "OnApplicationQuit");
            foreach (var go in roots.ToArray()) DestroyNow(go);
            foreach (var assembly in gameAssemblies.Concat(new[] { typeof(Engine).Assembly }).Distinct())
                ResetStatics(assembly);
        }

        static void ResetStatics(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition || type.IsInterface) continue;
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (type.TypeInitializer != null) RunInitializer(type.TypeInitializer);
            }
        }

        /// <summary>Runs a static constructor again (reflection would not, once the type is initialised).</summary>
        static unsafe void RunInitializer(ConstructorInfo initializer)
        {
            ((delegate*<void>)initializer.MethodHandle.GetFunctionPointer())();
        }

        // ---------------------------------------------------------------- life cycle

        internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.owner = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                // A script added at runtime to an active object gets Awake and OnEnable inside
                // AddComponent, as in Unity; scene and prefab building pass lifecycle false and
                // wake later through Activate.
                if (lifecycle && suspend == 0 && go.activeInHierarchy) Wake(mb);
            }
            return c;
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabledValue && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (suspend > 0 || go.activeInHierarchy == wasActive) return;
            if (wasActive) Deactivate(go); else Activate(go);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray()) Wake(b);
            foreach (var child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                Sleep(b);
                StopCoroutines(b, c => true);
            }
            foreach (var child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var b = behaviour as MonoBehaviour;
            if (b == null || suspend > 0 || !b.gameObject.activeInHierarchy) return;
            if (b.enabledValue) Wake(b); else Sleep(b);
        }

        // ---------------------------------------------------------------- reflection calls

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + "." + name + "/" + parameterCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
            methodCache[key] = found;
            return found;
        }

        static object Call(MonoBehaviour b, string name, params object[] args)
        {
            var m = FindMethod(b.GetType(), name, args.Length);
            if (m == null) return null;
            // An exception thrown by a message is recorded in Exceptions and logged, and the frame
            // goes on, much as Unity logs and continues.
            try { return m.Invoke(b, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        /// <summary>Calls the method of that name on the script, with the value when it takes one.</summary>
        internal static bool Invoke(MonoBehaviour b, string name, object value)
        {
            var m = FindMethod(b.GetType(), name, 1) ?? FindMethod(b.GetType(), name, 0);
            if (m == null) return false;
            var args = m.GetParameters().Length == 1 ? new[] { value } : null;
            try
            {
                if (m.Invoke(b, args) is IEnumerator routine) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            object wait = c.routine.Current;
            if (wait is IEnumerator nested) wait = StartCoroutine(c.owner, nested);
            if (wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            c.wait = wait;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && which(c)).ToArray())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        // ---------------------------------------------------------------- destruction

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null) return;
            if (immediate) DestroyNow(obj);
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                var parent = go.transform.parentValue;
                if (parent != null) parent.children.Remove(go.transform);
                else roots.Remove(go);
                go.transform.parentValue = null;
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b) DestroyBehaviour(b);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray()) DestroyBehaviour(b);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        static void DestroyBehaviour(MonoBehaviour b)
        {
            Sleep(b);
            StopCoroutines(b, c => true);
            if (b.awoken) Call(b, "OnDestroy");
            behaviours.Remove(b);
            b.destroyed = true;
        }

        // ---------------------------------------------------------------- prefabs, Instantiate and serialized fields

        static bool IsGameType(Type t) { return t.Assembly != typeof(Engine).Assembly; }

        /// <summary>Builds the prefab Assets/Resources/&lt;path&gt;.prefab (one script name a line, or a child path and a script for that child) as a template.</summary>
        internal static GameObject LoadPrefab(string path)
        {
            GameObject template;
            if (templates.TryGetValue(path, out template)) return template;
            string file = Path.Combine(ProjectRoot, "Assets", "Resources", path + ".prefab");
            if (!File.Exists(file)) return null;
            template = BuildTemplate(Path.GetFileName(path), File.ReadAllLines(file));
            templates[path] = template;
            return template;
        }

        /// <summary>An inactive template carrying the named scripts, filled as the inspector would (prefabs, and
        /// GameObject assets of bundles).</summary>
        internal static GameObject BuildTemplate(string name, IEnumerable<string> scripts)
        {
            suspend++;
            try
            {
                var template = new GameObject(name, false) { isTemplate = true };
                foreach (var line in scripts.Select(l => l.Trim()).Where(l => l.Length > 0))
                {
                    // "Script" goes on the root, "child/path Script" on a child the root's scripts made.
                    var parts = line.Split(' ');
                    var host = parts.Length > 1 ? template.transform.Find(parts[0])?.gameObject : template;
                    var type = FindType(parts[parts.Length - 1]);
                    if (type == null || host == null) { Debug.LogError("Prefab " + name + " names an unknown script or child " + line); continue; }
                    var script = AddComponent(host, type, false);
                    if (script is MonoBehaviour mb && IsGameType(type)) Fill(mb, new HashSet<Type> { type });
                }
                return template;
            }
            finally { suspend--; }
        }

        internal static Type FindType(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = assembly.GetType(name, false);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>
        /// Unity never invents objects, but this fills every null GameObject or component field of
        /// a game script with a new child named after the field. A type already in chain stays
        /// unfilled, so a script holding a field of its own type does not recurse forever.
        /// </summary>
        static void Fill(MonoBehaviour script, HashSet<Type> chain)
        {
            var fields = SerializedFields(script.GetType()).ToList();
            var host = script.transform;
            var page = fields.FirstOrDefault(f => f.FieldType == typeof(GameObject) && PageFieldNames.Contains(f.Name));
            if (page != null && page.GetValue(script) == null)
            {
                var pageObject = NewChild(host, page.Name);
                page.SetValue(script, pageObject);
                host = pageObject.transform;
            }
            foreach (var f in fields)
            {
                var value = f.GetValue(script);
                if (f.FieldType.IsArray)
                {
                    var element = f.FieldType.GetElementType();
                    if (!Fillable(element, chain)) continue;
                    // Array entries that are already set are kept, and only null slots get new
                    // children; an array field without an initializer gets SerializedArrayLength
                    // (6) children named field0 to field5.
                    var array = (Array)value ?? Array.CreateInstance(element, SerializedArrayLength);
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null) array.SetValue(Make(element, host, f.Name + i, chain), i);
                    f.SetValue(script, array);
                }
                else if (value == null && f.FieldType == typeof(UIWrapContent) && fields.Any(g => g.FieldType == typeof(UIGrid)))
                    f.SetValue(script, AddComponent(GridOf(script, fields, host, chain).gameObject, f.FieldType, false));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var element = f.FieldType.GetGenericArguments()[0];
                    if (!Fillable(element, chain)) continue;
                    var list = (IList)value ?? (IList)Activator.CreateInstance(f.FieldType);
                    // A list that already holds items is left as it is; only an empty or null list
                    // gets six new children.
                    if (list.Count == 0)
                        for (int i = 0; i < SerializedArrayLength; i++) list.Add(Make(element, host, f.Name + i, chain));
                    f.SetValue(script, list);
                }
                else if (value == null && Fillable(f.FieldType, chain))
                    f.SetValue(script, Make(f.FieldType, host, f.Name, chain));
            }
            // An NGUI list sits in its scroll view: a table or grid built here goes inside the script's scroll view
            // whose name begins most like its own (enemyArmyTable in enemyInfoScrollView).
            var views = fields.Where(f => f.FieldType == typeof(UIScrollView)).ToList();
            foreach (var f in fields.Where(f => f.FieldType == typeof(UITable) || f.FieldType == typeof(UIGrid)))
            {
                var list = (Component)f.GetValue(script);
                var view = views.OrderByDescending(v => SharedPrefix(v.Name, f.Name)).FirstOrDefault();
                // The move happens only when the table or grid still sits directly under host and
                // shares more than two leading letters with the view: enemyArmyTable and
                // enemyInfoScrollView share "enemy", five letters, so the table moves.
                if (list != null && list.transform.parent == host && view != null && SharedPrefix(view.Name, f.Name) > 2)
                    list.transform.parent = ((Component)view.GetValue(script)).transform;
            }
            ApplyLayout(script, host, chain);
        }

        /// <summary>What a scene or prefab holds beyond the scripts' fields: Assets/Layouts/&lt;Script&gt;.txt, paths
        /// relative to the script's visible part. "a/b/c" puts an object of that name under a/b (the filled child
        /// of that name is moved there, else one is made); "a/b: Script …" adds scripts to it; "-a/b" makes it
        /// inactive; "a/b.member = value" sets a member of the script on a/b that has it (".member": the script's
        /// own) to a value, or for an object member to the object at that path.</summary>
        static void ApplyLayout(MonoBehaviour script, Transform host, HashSet<Type> chain)
        {
            string file = Path.Combine(ProjectRoot, "Assets", "Layouts", script.GetType().Name + ".txt");
            if (!File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#'))
            {
                string[] sides = line.Split('=');
                if (sides.Length == 2)
                {
                    // The member is the text after the last dot: in "a/b.text = Hi" the path is
                    // a/b and the member is text, while ".speed = 2" sets the script's own field.
                    string left = sides[0].Trim(), right = sides[1].Trim(), member = left.Substring(left.LastIndexOf('.') + 1);
                    object target = left.StartsWith(".") ? script
                        : Place(host, left.Substring(0, left.LastIndexOf('.'))).components.First(c => c.GetType().GetField(member) != null);
                    var field = target.GetType().GetField(member);
                    var type = field.FieldType;
                    field.SetValue(target, type == typeof(GameObject) ? Place(host, right)
                        : typeof(Component).IsAssignableFrom(type) ? Place(host, right).GetComponent(type)
                        : type.IsEnum ? Enum.Parse(type, right) : Convert.ChangeType(right, type, System.Globalization.CultureInfo.InvariantCulture));
                    continue;
                }
                string[] parts = line.TrimStart('-').Split(':');
                var go = Place(host, parts[0].Trim());
                if (line[0] == '-') go.activeSelfValue = false;
                foreach (var name in parts.Skip(1).SelectMany(p => p.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                {
                    var type = FindType(name);
                    var added = AddComponent(go, type, false);
                    if (added is MonoBehaviour mb && IsGameType(type)) Fill(mb, new HashSet<Type>(chain) { type });
                }
            }
        }

        static GameObject Place(Transform host, string path)
        {
            var t = host;
            foreach (var name in path.Split('/'))
            {
                // The search looks first under the current node, then among host's direct
                // children, so "panel/title" moves host's filled "title" under panel instead of
                // making a second one.
                var next = t.children.FirstOrDefault(c => c.owner.name == name) ?? host.children.FirstOrDefault(c => c.owner.name == name);
                if (next == null) next = NewChild(t, name).transform;
                else if (next.parentValue != t)
                {
                    next.parentValue.children.Remove(next);
                    next.parentValue = t;
                    t.children.Add(next);
                }
                t = next;
            }
            return t.owner;
        }

        /// <summary>A script with a grid and a wrap content has them on one object (NGUI's wrapped grid): the grid,
        /// built when not yet there.</summary>
        static Component GridOf(MonoBehaviour script, List<FieldInfo> fields, Transform host, HashSet<Type> chain)
        {
            var g = fields.First(x => x.FieldType == typeof(UIGrid));
            if (g.GetValue(script) == null) g.SetValue(script, Make(g.FieldType, host, g.Name, chain));
            return (Component)g.GetValue(script);
        }

        static int SharedPrefix(string a, string b)
        {
            int n = 0;
            while (n < a.Length && n < b.Length && a[n] == b[n]) n++;
            return n;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var list = new List<FieldInfo>();
            for (var t = type; t != null && IsGameType(t); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly));
            return list;
        }

        static bool Fillable(Type t, HashSet<Type> chain)
        {
            return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !chain.Contains(t));
        }

        static GameObject NewChild(Transform parent, string name)
        {
            // Only a child named in HiddenFieldNames starts inactive; every other filled child is
            // active.
            var go = new GameObject(name, false) { isTemplate = false, activeSelfValue = !HiddenFieldNames.Contains(name) };
            go.transform.parentValue = parent;
            parent.children.Add(go.transform);
            return go;
        }

        static object Make(Type type, Transform host, string name, HashSet<Type> chain)
        {
            var child = NewChild(host, name);
            if (type == typeof(GameObject)) return child;
            if (type == typeof(Transform)) return child.transform;
            var c = AddComponent(child, type, false);
            if (c is MonoBehaviour mb && IsGameType(type)) Fill(mb, new HashSet<Type>(chain) { type });
            return c;
        }

        internal static Object Instantiate(Object original)
        {
            if (original is GameObject go) return CloneTree(go, null);
            if (original is Component comp)
            {
                var map = new Dictionary<Object, Object>();
                CloneTree(comp.gameObject, map);
                return map[comp];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>();
            GameObject root;
            suspend++;
            try
            {
                root = CloneObjects(original, null, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            finally { suspend--; }
            roots.Add(root);
            Activate(root);
            return root;
        }

        static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            // Only the root of a clone gets "(Clone)", and children keep their names, as in Unity.
            var dst = new GameObject(parent == null ? src.name + "(Clone)" : src.name, false);
            dst.activeSelfValue = src.activeSelfValue;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localScale = src.transform.localScale;
            dst.transform.localRotation = src.transform.localRotation;
            if (parent != null)
            {
                dst.transform.parentValue = parent;
                parent.children.Add(dst.transform);
            }
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = AddComponent(dst, c.GetType(), false);
                if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
                map[c] = copy;
            }
            foreach (var child in src.transform.children) CloneObjects(child.gameObject, dst.transform, map);
            return dst;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && !engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                bool stub = !IsGameType(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // For game types, only public fields and those marked SerializeField are
                    // copied, as Unity serializes; other private fields of the clone keep their
                    // initializer values. Engine stub types have every field copied deeply.
                    if (!stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, stub));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, bool deep)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o)
            {
                Object mapped;
                // References to objects inside the cloned tree point to their copies, while
                // references outside it stay unchanged.
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, deep), i);
                return copy;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map, deep));
                return list;
            }
            // Collections other than arrays and List<T>, such as dictionaries, come back as new
            // empty instances.
            if (value is ICollection) return Activator.CreateInstance(type);
            if (deep && !IsGameType(type))
            {
                var clone = Activator.CreateInstance(type);
                CopyFields(value, clone, map);
                return clone;
            }
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal float resumeAt;
        internal int lastFrame;

        internal bool Ready()
        {
            if (wait is WWW www) return www.isDone;
            if (wait is Coroutine other) return other.done;
            if (Time.frameCount <= lastFrame) return false;
            // WaitForSeconds follows scaled Time.time: at time 1.0, a wait of 0.1 sets resumeAt to
            // 1.1, so at 1/30 s a frame it resumes about three or four frames later, since float
            // sums can fall just short.
            if (wait is WaitForSeconds) return Time.time >= resumeAt;
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
