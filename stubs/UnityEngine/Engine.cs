// Stand-in for the Unity engine's player loop, called by the host: Awake, Start, FixedUpdate,
// the Rigidbody move, Update, Invoke, Destroy and scene loads, one step at a time. No rendering and
// no physics engine. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> toDestroy = new List<Object>();
        static List<Invocation> invokes = new List<Invocation>();
        static string pendingScene;

        // The host builds a scene's objects while this is set; Awake waits until it is done.
        public static bool Building;
        // Builds the scene of that name; set by the host.
        public static Action<string> SceneBuilder;
        public static string LoadedScene;

        class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time, Repeat;
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.transform.root.gameObject.keep) Remove(go);
            invokes.RemoveAll(i => i.Target.destroyed);
            LoadedScene = name;
            Building = true;
            try { SceneBuilder(name); }
            finally { Building = false; }
            foreach (GameObject go in objects.ToArray()) AwakeTree(go);
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        // Forgets every object, preference, invoke and input, as a new start of the program does.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) Remove(go);
            invokes.Clear();
            toDestroy.Clear();
            pendingScene = null;
            PlayerPrefs.DeleteAll();
            Input.Clear();
            Time.time = 0;
        }

        // Hides the object and its children from the scene, as a prefab asset is.
        public static GameObject Prefab(GameObject go)
        {
            foreach (Transform t in go.transform.children) Prefab(t.gameObject);
            objects.Remove(go);
            go.prefab = true;
            return go;
        }

        public static void Step()
        {
            StartDue();
            foreach (Component c in Live()) if (Enabled(c)) Call(c, "FixedUpdate");
            foreach (GameObject go in objects.ToArray())
            {
                Rigidbody body = go.GetComponent<Rigidbody>();
                if (body != null && go.activeInHierarchy) go.transform.position += body.velocity * Time.deltaTime;
            }
            foreach (Component c in Live()) if (Enabled(c)) Call(c, "Update");
            Time.time += Time.deltaTime;
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.Time > Time.time) continue;
                if (i.Repeat > 0) i.Time += i.Repeat; else invokes.Remove(i);
                if (!i.Target.destroyed) Call(i.Target, i.Method);
            }
            foreach (Object o in toDestroy.ToArray())
            {
                if (o is GameObject go) Remove(go);
                else if (o is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
            }
            toDestroy.Clear();
            invokes.RemoveAll(i => i.Target.destroyed);
            Input.EndStep();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        // Start for each active, enabled component that has not started; objects made by a Start are
        // started too. A step begins with it, and the host calls it before it delivers an event.
        public static void StartDue()
        {
            for (bool any = true; any; )
            {
                any = false;
                foreach (Component c in Live())
                {
                    if (c.started || (c is Behaviour b && !b.enabled)) continue;
                    c.started = any = true;
                    Call(c, "Start");
                }
            }
        }

        // Every active object that a name, or a path of names from an object, matches: the host's
        // show, where GameObject.Find gives the first one only.
        public static List<GameObject> FindAll(string name)
        {
            string[] path = name.Split('/');
            IEnumerable<Transform> found = objects.Where(o => o.name == path[0]).Select(o => o.transform);
            foreach (string part in path.Skip(1))
                found = found.SelectMany(t => t.children).Where(t => t.gameObject.name == part);
            return found.Select(t => t.gameObject).Where(o => o.activeInHierarchy).ToList();
        }

        // Sends the message to every component of every object, active or not.
        public static void Broadcast(string method)
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray()) Call(c, method);
        }

        static IEnumerable<Component> Live()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToArray();
        }

        static bool Enabled(Component c)
        {
            return !c.destroyed && c.started && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy;
        }

        static void Remove(GameObject go)
        {
            foreach (Transform t in go.transform.children.ToArray()) Remove(t.gameObject);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }

        internal static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        // Awake for every component of an active object that has not had it, children too.
        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy || go.prefab) return;
            foreach (Component c in go.components.ToArray())
                if (go.activeInHierarchy) Awake(c);
            foreach (Transform t in go.transform.children.ToArray()) AwakeTree(t.gameObject);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { Target = target, Method = method, Time = Time.time + time, Repeat = repeat });
        }

        // Calls a method by name, public or not; an exception is printed, as Unity's console does.
        public static bool Call(Component c, string method, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), method, args.Length);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) values[i] = Convert(args[i], ps[i].ParameterType);
            try { m.Invoke(c, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo[] found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= argCount).OrderByDescending(m => m.GetParameters().Length).ToArray();
                if (found.Length > 0) return found[0];
            }
            return null;
        }

        // Turns a value, or a text typed at the host, into the type that a field or parameter takes.
        public static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            string s = value.ToString();
            if (type.IsEnum) return Enum.Parse(type, s);
            if (type == typeof(Vector3))
            {
                float[] f = s.Trim('(', ')').Split(',').Select(p => float.Parse(p, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(f[0], f[1], f[2]);
            }
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        // Instantiate: a deep copy of the hierarchy, each component a new instance with its public
        // and [SerializeField] fields copied; references into the copy point at the copies.
        internal static Object Copy(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, source.name + "(Clone)", null, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            root.transform.localPosition = position ?? source.transform.position;
            root.transform.localRotation = rotation ?? source.transform.rotation;
            if (!Building) AwakeTree(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, string name, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(name);
            copy.transform.parent = parent;
            copy.tag = source.tag;
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform t in source.transform.children) CopyTree(t.gameObject, t.gameObject.name, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            return value;
        }
    }
}
