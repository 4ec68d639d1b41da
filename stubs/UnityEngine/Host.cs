// A stand-in for the Unity engine (see the README). Host is not Unity's: it is the engine loop that
// Unity runs for a game, driven by the example and the tests: scenes, assets, frames and the
// second player.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal class Scene { public string name; public Action build; }
        internal static List<Scene> scenes = new List<Scene>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static int level = -1, pendingLevel = -1;
        internal static bool building, makingAssets;
        internal static List<Action> networkEvents = new List<Action>();

        /// <summary>Errors logged and exceptions thrown by scripts, which Unity logs and goes on.</summary>
        public static readonly List<string> errors = new List<string>();
        public static readonly List<(Vector3 start, Vector3 end, Color color)> debugLines = new List<(Vector3, Vector3, Color)>();
        public static bool quit;
        public static int frameCount;

        /// <summary>Registers a scene in build order; build creates its objects.</summary>
        public static void AddScene(string name, Action build) => scenes.Add(new Scene { name = name, build = build });

        /// <summary>Objects made inside make are assets, outside the scene and never awakened.</summary>
        public static void Assets(Action make)
        {
            makingAssets = true;
            try { make(); } finally { makingAssets = false; }
        }

        /// <summary>Registers an asset under its Resources path.</summary>
        public static void Asset(string path, Object asset)
        {
            if (asset.name == "") asset.name = path.Substring(path.LastIndexOf('/') + 1);
            Resources.assets[path] = asset;
        }

        /// <summary>Forgets every scene, asset, object and setting, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects) g.destroyed = true;
            scenes.Clear(); objects.Clear(); networkEvents.Clear(); errors.Clear(); debugLines.Clear();
            Resources.assets.Clear();
            level = pendingLevel = -1; quit = false; frameCount = 0;
            // A fixed seed, so Random gives the same numbers on every run, whereas Unity's
            // sequence varies between runs.
            Random.rng = new System.Random(0);
            Input.Reset(); GUI.Reset(); Screen.Reset(); Network.Reset(); PlayerPrefs.values.Clear();
            Physics.contacts.Clear(); GL.lines.Clear();
            QualitySettings.level = 3;
            Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
        }

        /// <summary>Loads a scene at once, as the engine does for the first one.</summary>
        public static void Load(string name)
        {
            Application.LoadLevel(name);
            LoadPending();
        }

        /// <summary>Runs frames of dt seconds each.</summary>
        public static void Frame(int count = 1, float dt = 0.02f)
        {
            for (int i = 0; i < count; i++)
            {
                frameCount++;
                // Each frame here uses the same dt for deltaTime and fixedDeltaTime and runs one
                // FixedUpdate. Unity measures real frame time and runs FixedUpdate on its own
                // fixed step, zero or more times a frame.
                Time.deltaTime = Time.fixedDeltaTime = dt;
                debugLines.Clear(); GL.lines.Clear();
                Broadcast(null);
                List<Action> events = networkEvents.ToList();
                networkEvents.Clear();
                events.ForEach(e => e());
                Broadcast("FixedUpdate");
                Physics.Triggers();
                Broadcast("Update");
                foreach (Camera cam in Behaviours().OfType<Camera>().ToList())
                    Send(cam.gameObject, "OnPostRender");
                GUI.BeginFrame();
                Broadcast("OnGUI");
                GUI.EndFrame(); Input.EndFrame();
                LoadPending();
            }
        }

        static void LoadPending()
        {
            if (pendingLevel < 0) return;
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear();
            level = pendingLevel;
            pendingLevel = -1;
            building = true;
            try { scenes[level].build(); } finally { building = false; }
            foreach (GameObject g in objects.ToList()) AwakeAll(g);
            Broadcast("OnLevelWasLoaded", level);
        }

        internal static void Created(GameObject g)
        {
            if (makingAssets) g.asset = true;
            else objects.Add(g);
        }

        internal static void Attach(GameObject g, Component c)
        {
            c.gameObject = g;
            g.components.Add(c);
        }

        internal static void AwakeNew(Component c)
        {
            if (!building && !c.gameObject.asset && c.gameObject.activeInHierarchy) Awake(c);
        }

        /// <summary>Awakens what has not been awakened in g's active hierarchy.</summary>
        internal static void AwakeAll(GameObject g)
        {
            if (g.asset || building || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToList())
                if (!c.awoken) Awake(c);
            foreach (Transform child in g.transform) AwakeAll(child.gameObject);
        }

        static void Awake(Component c)
        {
            c.awoken = true;
            Invoke(c, "Awake");
        }

        internal static List<GameObject> Active() => objects.Where(g => !g.destroyed && g.activeInHierarchy).ToList();

        static IEnumerable<Behaviour> Behaviours() =>
            Active().SelectMany(g => g.components.ToList()).OfType<Behaviour>().Where(b => b.enabled && !b.dead && b.gameObject.activeInHierarchy);

        internal static void Remove(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (Transform child in g.transform) Remove(child.gameObject);
            g.transform.SetParent(null);
        }

        /// <summary>Sends a message to every enabled behaviour of the active objects, starting those
        /// not started yet; a null message only starts them.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in Behaviours().ToList())
            {
                if (!b.enabled || b.dead) continue;
                if (!b.started) { b.started = true; Invoke(b, "Start"); }
                if (message != null && b.enabled) Invoke(b, message, args);
            }
        }

        /// <summary>Sends a message to the enabled behaviours of one object.</summary>
        internal static void Send(GameObject g, string message, params object[] args)
        {
            foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
                if (b.enabled) Invoke(b, message, args);
        }

        static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Calls the named method if c has it; an exception is logged, as Unity does.</summary>
        internal static bool Invoke(Component c, string name, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return false;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException;
                errors.Add(inner.GetType().Name + ": " + inner.Message);
                Console.WriteLine(inner.GetType().Name + ": " + inner.Message + " (in " + c.GetType().Name + "." + name + ")");
            }
            return true;
        }

        /// <summary>Runs an [RPC] method on the components of g, enabled or not.</summary>
        internal static void Rpc(GameObject g, string name, object[] args)
        {
            foreach (Component c in g.components.ToList())
            {
                MethodInfo m = Find(c.GetType(), name);
                if (m != null && m.IsDefined(typeof(RPC))) Invoke(c, name, args);
            }
        }

        internal static Object Clone(Object original)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneObject(source, null, map);
            copy.name += "(Clone)";
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                Remap(c, map);
            AwakeAll(copy);
            return map[original];
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelfField = source.activeSelfField };
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.SetParent(parent);
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.components.Skip(1))
            {
                Component cc = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                cc.awoken = cc.started = false;
                Attach(g, cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform) CloneObject(child.gameObject, g.transform, map);
            return g;
        }

        /// <summary>Points references into the cloned hierarchy at the clones, and copies lists.</summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (v is Array a) f.SetValue(c, a.Clone());
                    else if (v is System.Collections.IList l && v.GetType().IsGenericType)
                        f.SetValue(c, Activator.CreateInstance(v.GetType(), l));
                }
        }
    }
}
