// Stand-in for the Unity engine's player loop, scene loading and object lifetime: the static class the host
// drives (scenes, frames, prefabs, resources, input) and the lifecycle messages sent by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;

        /// <summary>Every Debug.Log*, OpenURL and Analytics line.</summary>
        public static Action<string> Log = Console.WriteLine;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<Object, double>> _pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static int _deferDepth;
        private static int _prefabDepth;
        private static bool _inEndOfFrame;
        private static string _pendingScene;
        private static AsyncOperation _pendingOperation;
        private static string _persistentDataPath;

        internal static int Frame;
        /// <summary>
        /// Time is the frame count times a fixed 1/30 s per Step, not real elapsed time as in
        /// Unity.
        /// </summary>
        internal static double Now { get { return Frame * (double)FrameTime; } }
        internal static double LevelLoadTime;
        internal static bool InPrefabScope { get { return _prefabDepth > 0; } }

        private static readonly string RepoRoot = FindRepoRoot();

        public static string ResourcesFolder { get; set; } = Path.Combine(RepoRoot, "002_Assets", "GameAssets", "Resources");
        public static string DataPath { get; set; } = Path.Combine(RepoRoot, "002_Assets");

        public static string PersistentDataPath
        {
            get { return _persistentDataPath; }
            set
            {
                _persistentDataPath = value;
                PlayerPrefs.Forget();
            }
        }

        static Engine()
        {
            // Saved data goes to a .save folder under the repository root, not to Unity's per-user
            // application data location.
            _persistentDataPath = Path.Combine(RepoRoot, ".save");
        }

        // The folder holding 002_Assets, above the program or else above the working directory.
        private static string FindRepoRoot()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "002_Assets"))) return dir.FullName;
                }
            }
            return Directory.GetCurrentDirectory();
        }

        public static void RegisterScene(string name, Action build)
        {
            _scenes[name] = build;
        }

        public static void RegisterResource(string path, Object asset)
        {
            Resources[path] = asset;
        }

        /// <summary>
        /// Destroys the roots not kept by DontDestroyOnLoad and runs the scene's builder; Awake and OnEnable of
        /// what it creates run after it returns, in creation order.
        /// </summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var root in Roots())
            {
                if (!root._keepOnLoad) DestroyNow(root);
            }
            Application.LoadedLevelName = name;
            LevelLoadTime = Now;
            _deferDepth++;
            try
            {
                build();
            }
            finally
            {
                _deferDepth--;
            }
            foreach (var go in Objects.ToArray())
            {
                Sync(go);
            }
        }

        internal static AsyncOperation LoadSceneNextFrame(string name)
        {
            // The load always completes at the start of the next Step and ignores
            // allowSceneActivation, unlike Unity's asynchronous loads.
            _pendingScene = name;
            _pendingOperation = new AsyncOperation();
            return _pendingOperation;
        }

        /// <summary>Objects created inside are prefab assets: outside the scene and without lifecycle calls.</summary>
        public static IDisposable PrefabScope()
        {
            _prefabDepth++;
            return new Scope();
        }

        private sealed class Scope : IDisposable
        {
            private bool _disposed;

            public void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                _prefabDepth--;
            }
        }

        public static List<GameObject> Roots()
        {
            return Objects.FindAll(go => !go._destroyed && go.transform.parent == null);
        }

        public static void HoldKeys(params KeyCode[] keys)
        {
            Input.Pending.UnionWith(keys);
        }

        public static void MouseDown(Vector3 screenPosition)
        {
            Input.PendingMouse = screenPosition;
        }

        /// <summary>UI objects: the centre of their rect; world objects: their projection by Camera.main.</summary>
        public static Vector2 ScreenPoint(GameObject go)
        {
            var rect = go.transform as RectTransform;
            if (rect != null) return rect.TransformPoint(rect.rect.center);
            return Camera.main.WorldToScreenPoint(go.transform.position);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Frame++;
            Input.NextFrame();
            if (_pendingScene != null)
            {
                var name = _pendingScene;
                var operation = _pendingOperation;
                _pendingScene = null;
                LoadScene(name);
                operation.isDone = true;
            }

            RunStarts();
            foreach (var mb in Behaviours.ToArray())
            {
                if (mb._onEnabled && mb._started && !mb._destroyed) Call(mb, "Update");
            }
            foreach (var co in Coroutines.ToArray())
            {
                if (!co.Done && !(co.Wait is WaitForEndOfFrame) && Ready(co)) Advance(co);
            }
            Coroutines.RemoveAll(c => c.Done);
            foreach (var mb in Behaviours.ToArray())
            {
                if (mb._onEnabled && mb._started && !mb._destroyed) Call(mb, "LateUpdate");
            }
            // Physics steps here, after LateUpdate, whereas Unity runs its physics step and
            // FixedUpdate before Update.
            Physics.Step();
            _inEndOfFrame = true;
            foreach (var co in Coroutines.ToArray())
            {
                if (!co.Done && co.Wait is WaitForEndOfFrame && co.WaitFrame <= Frame) Advance(co);
            }
            _inEndOfFrame = false;
            Coroutines.RemoveAll(c => c.Done);
            foreach (var pending in _pendingDestroy.ToArray())
            {
                if (pending.Value > Now + 1e-6) continue;
                _pendingDestroy.Remove(pending);
                DestroyNow(pending.Key);
            }
        }

        public static void Run(float seconds)
        {
            var frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (var i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>For tests: destroys everything, clears the registries and sets time back to 0.</summary>
        public static void Reset()
        {
            foreach (var root in Roots())
            {
                DestroyNow(root);
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Resources.Clear();
            _scenes.Clear();
            _pendingDestroy.Clear();
            Physics.Touching.Clear();
            _deferDepth = 0;
            _prefabDepth = 0;
            _pendingScene = null;
            Frame = 0;
            LevelLoadTime = 0;
            Application.LoadedLevelName = "";
            Input.Reset();
            // Every Reset restarts Random from seed 0, so runs repeat; Unity sets its seed from an
            // arbitrary value such as the clock.
            Random.Generator = new System.Random(0);
            ResourcesFolder = Path.Combine(RepoRoot, "002_Assets", "GameAssets", "Resources");
            DataPath = Path.Combine(RepoRoot, "002_Assets");
            PersistentDataPath = Path.Combine(RepoRoot, ".save");
        }

        /// <summary>Calls a method by name on every MonoBehaviour of the target, as SendMessage does.</summary>
        public static void SendMessageTo(GameObject target, string method, object arg = null)
        {
            if (target == null || !target.activeInHierarchy) return;
            // A method that no component declares is skipped without a message, whereas Unity's
            // SendMessage by default logs an error saying it has no receiver.
            foreach (var c in target._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed) Call(mb, method, arg, -1);
            }
        }

        // Repeats so that objects created by a Start also start before the first Update.
        private static void RunStarts()
        {
            var any = true;
            while (any)
            {
                any = false;
                foreach (var mb in Behaviours.ToArray())
                {
                    if (!mb._onEnabled || mb._started || mb._destroyed) continue;
                    mb._started = true;
                    any = true;
                    Call(mb, "Start");
                }
            }
        }

        // ---- lifecycle ----

        /// <summary>Brings the object's MonoBehaviours in line with its active state: Awake, OnEnable, OnDisable.</summary>
        internal static void Sync(GameObject go)
        {
            if (go._isAsset || go._destroyed || _deferDepth > 0) return;
            foreach (var c in go._components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb._destroyed) continue;
                if (!mb._awoken && go.activeInHierarchy)
                {
                    mb._awoken = true;
                    Call(mb, "Awake");
                    if (mb._destroyed) continue;
                }
                var wanted = mb._awoken && mb.enabled && go.activeInHierarchy;
                if (wanted && !mb._onEnabled)
                {
                    mb._onEnabled = true;
                    Call(mb, "OnEnable");
                }
                else if (!wanted && mb._onEnabled)
                {
                    mb._onEnabled = false;
                    Call(mb, "OnDisable");
                }
                if (!go.activeInHierarchy) mb.StopAllCoroutines();
            }
        }

        internal static void SyncTree(GameObject go)
        {
            Sync(go);
            foreach (var child in go.transform._children.ToArray())
            {
                SyncTree(child.gameObject);
            }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            _pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Now + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                var tree = new List<GameObject>();
                Gather(go, tree);
                foreach (var g in tree)
                {
                    foreach (var c in g._components.ToArray())
                    {
                        if (c is MonoBehaviour mb) Disable(mb);
                    }
                }
                foreach (var g in tree)
                {
                    foreach (var c in g._components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) Call(mb, "OnDestroy");
                        c._destroyed = true;
                    }
                    g._destroyed = true;
                    Objects.Remove(g);
                }
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
                Behaviours.RemoveAll(mb => mb._destroyed);
                return;
            }
            var component = obj as Component;
            // Destroying a Transform does nothing and logs nothing here; Unity logs an error
            // telling the caller to destroy the game object instead.
            if (component is Transform) return;
            if (component is MonoBehaviour behaviour)
            {
                Disable(behaviour);
                if (behaviour._awoken) Call(behaviour, "OnDestroy");
                Behaviours.Remove(behaviour);
            }
            obj._destroyed = true;
            if (component != null) component._gameObject._components.Remove(component);
        }

        private static void Disable(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            if (!mb._onEnabled) return;
            mb._onEnabled = false;
            Call(mb, "OnDisable");
        }

        private static void Gather(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (var child in go.transform._children)
            {
                Gather(child.gameObject, tree);
            }
        }

        /// <summary>Calls the most derived method of that name (any access); logs what it throws.</summary>
        /// <param name="parameterCount">0 or 1 to ask for that many parameters, -1 for either.</param>
        internal static void Call(MonoBehaviour mb, string name, object arg = null, int parameterCount = 0)
        {
            var method = FindMethod(mb.GetType(), name, parameterCount);
            if (method == null) return;
            var parameters = method.GetParameters();
            object[] args = null;
            if (parameters.Length == 1)
            {
                var type = parameters[0].ParameterType;
                if (arg != null && !type.IsInstanceOfType(arg) && arg is IConvertible && !type.IsEnum) arg = Convert.ChangeType(arg, type);
                args = new[] { arg ?? (type.IsValueType ? Activator.CreateInstance(type) : null) };
            }
            else if (parameters.Length > 1)
            {
                return;
            }
            try
            {
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            MethodInfo found;
            if (_methods.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var count = m.GetParameters().Length;
                    if (m.Name == name && (count == parameterCount || (parameterCount < 0 && count <= 1)) && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            _methods[key] = found;
            return found;
        }

        // ---- coroutines ----

        private static bool Ready(Coroutine co)
        {
            if (co.WaitFrame >= Frame) return false;
            if (co.Wait is WaitForSeconds) return Now >= co.WaitUntil - 1e-5;
            if (co.Wait is AsyncOperation op) return op.isDone;
            if (co.Wait is Coroutine inner) return inner.Done;
            return true;
        }

        /// <summary>Runs the coroutine to its next yield (nested enumerators run in place).</summary>
        internal static void Advance(Coroutine co)
        {
            while (co.Stack.Count > 0 && !co.Done)
            {
                var top = co.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.Done = true;
                    return;
                }
                if (co.Done) return;
                if (!more)
                {
                    co.Stack.Pop();
                    continue;
                }
                var yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Wait = yielded;
                co.WaitFrame = Frame;
                if (yielded is WaitForSeconds wait) co.WaitUntil = Now + wait.Seconds;
                if (yielded is WaitForEndOfFrame) co.WaitFrame = _inEndOfFrame ? Frame + 1 : Frame;
                return;
            }
            co.Done = true;
        }

        // ---- Instantiate ----

        internal static Transform TransformOf(Object obj)
        {
            if (obj is GameObject go) return go.transform;
            if (obj is Component c) return c.transform;
            return null;
        }

        /// <summary>Copies the whole hierarchy; references inside it point to the copies.</summary>
        internal static Object Clone(Object original)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original is GameObject g ? g : (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = original.ShallowCopy();
                copy._destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            _deferDepth++;
            try
            {
                root = CloneTree(source, map);
                foreach (var pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
                }
                root.name = source.name + "(Clone)";
            }
            finally
            {
                _deferDepth--;
            }
            SyncTree(root);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform);
            go.tag = source.tag;
            go.layer = source.layer;
            go.isStatic = source.isStatic;
            go._activeSelf = source._activeSelf;
            map[source] = go;
            var from = source.transform;
            var to = go.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            // Of the RectTransform settings, only sizeDelta and pivot are carried over, while
            // Unity's Instantiate copies the whole RectTransform.
            if (from is RectTransform fromRect)
            {
                var toRect = (RectTransform)to;
                toRect.sizeDelta = fromRect.sizeDelta;
                toRect.pivot = fromRect.pivot;
            }
            foreach (var c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            foreach (var child in from._children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform._parent = to;
                to._children.Add(childCopy.transform);
            }
            return go;
        }

        private static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        // Game types copy public and [SerializeField] fields; engine stand-in types copy all their fields.
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (var t = from.GetType(); t != null && t != typeof(object) && Array.IndexOf(EngineBases, t) < 0; t = t.BaseType)
            {
                var engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
#pragma warning disable SYSLIB0050
                    if (f.IsNotSerialized) continue;
#pragma warning restore SYSLIB0050
                    if (!engineType && !(f.IsPublic && !f.IsInitOnly) && !f.IsDefined(typeof(SerializeField), true)) continue;
                    object value;
                    if (TryCopy(f.FieldType, f.GetValue(from), map, depth, out value)) f.SetValue(to, value);
                }
            }
        }

        private static bool TryCopy(Type type, object value, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object mapped;
                if (value != null && map.TryGetValue((Object)value, out mapped)) result = mapped;
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type == typeof(object) || type.IsPointer) return false;
            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                if (!Copyable(elementType)) return false;
                if (value == null) return true;
                var source = (Array)value;
                var copy = Array.CreateInstance(elementType, source.Length);
                for (var i = 0; i < source.Length; i++)
                {
                    object element;
                    TryCopy(elementType, source.GetValue(i), map, depth + 1, out element);
                    copy.SetValue(element, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = type.GetGenericArguments()[0];
                if (!Copyable(elementType)) return false;
                if (value == null) return true;
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    object element;
                    TryCopy(elementType, item, map, depth + 1, out element);
                    copy.Add(element);
                }
                result = copy;
                return true;
            }
            if (type.FullName.StartsWith("System.", StringComparison.Ordinal)) return type.IsValueType;
            if (type.IsValueType)
            {
                if (type.Assembly == typeof(Engine).Assembly || value == null) return true;
                result = value;
                CopyFields(value, result, map, depth + 1);
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return false;
            // Past depth 7 the clone shares the original's instance instead of getting a copy,
            // whereas Unity gives each clone its own serialized objects.
            if (value == null || depth > 7) return true;
            var fresh = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(value.GetType(), true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
            CopyFields(value, fresh, map, depth + 1);
            result = fresh;
            return true;
        }

        private static bool Copyable(Type type)
        {
            object ignored;
            return TryCopy(type, null, null, 0, out ignored);
        }
    }
}
