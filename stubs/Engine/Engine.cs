// Stand-in of the Unity engine: the engine's own work (object registry, scene load, frames, messages, coroutines, plain physics, cloning) and the host's API, Engine, which is not part of Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;
        internal Coroutine waitFor;
    }

    public static class Engine
    {
        public static List<Exception> Errors { get; } = new List<Exception>();

        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        static readonly List<Object> pending = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static bool loading, steppingCoroutines;
        static int frame;

        // ---- host API ----

        public static void BeginSceneLoad() => loading = true;

        // Ends loading first, then awakens what was made meanwhile, in the order it was made.
        public static void EndSceneLoad()
        {
            loading = false;
            Object[] list = pending.ToArray();
            pending.Clear();
            foreach (Object o in list)
            {
                if (o.destroyed) continue;
                if (o is MonoBehaviour mb && (mb.go.IsPrefab || !mb.go.activeInHierarchy)) continue;
                Awake(o);
            }
        }

        // The object and its children leave the scene for good: they are templates.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab.prefabRoot = true;
            prefab.transform.SetParent(null, false);
            List<GameObject> all = new List<GameObject>();
            Hierarchy(prefab, all);
            foreach (GameObject g in all) scene.Remove(g);
            touching.RemoveWhere(p => p.Item1.go.IsPrefab || p.Item2.go.IsPrefab);
            prefabs[path] = prefab;
        }

        public static void SetMouse(bool down, bool up, Vector3 position)
        {
            Input.down = down;
            Input.up = up;
            Input.position = position;
        }

        /// <summary>
        /// Runs exactly one fixed step per frame while timeScale is above zero, where Unity runs as
        /// many fixed steps as the elapsed time calls for.
        /// </summary>
        public static void RunFrame()
        {
            frame++;
            foreach (MonoBehaviour mb in Live())
                if (Alive(mb) && !mb.started) StartBehaviour(mb);
            if (Time.timeScale > 0f)
            {
                Time.Step();
                Broadcast("FixedUpdate");
                MoveBodies();
                Triggers();
            }
            Broadcast("Update");
            StepCoroutines();
            Input.down = Input.up = false;
        }

        public static void Reset()
        {
            foreach (GameObject g in scene) Kill(g);
            foreach (GameObject p in prefabs.Values)
            {
                List<GameObject> all = new List<GameObject>();
                Hierarchy(p, all);
                foreach (GameObject g in all) Kill(g);
            }
            foreach (ScriptableObject so in assets) so.destroyed = true;
            scene.Clear();
            assets.Clear();
            prefabs.Clear();
            pending.Clear();
            coroutines.Clear();
            touching.Clear();
            Errors.Clear();
            loading = steppingCoroutines = false;
            frame = 0;
            Time.Reset();
            Physics.gravity = Physics.DefaultGravity;
            Random.Reset();
            Input.down = Input.up = false;
            Input.position = Vector3.zero;
            Resources.Reset();
            ServiceStandIns.Reset();
        }

        static void Kill(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
        }

        // ---- registry ----

        internal static void Register(GameObject go) => scene.Add(go);

        internal static void Register(ScriptableObject so)
        {
            assets.Add(so);
            if (loading) pending.Add(so);
            else Awake(so);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                if (loading) pending.Add(mb);
                else if (!go.IsPrefab && go.activeInHierarchy && !go.destroyed) Awake(mb);
            }
            return c;
        }

        // A behaviour is awakened when its GameObject is first active in the hierarchy.
        internal static void OnActivated(GameObject go)
        {
            if (go.IsPrefab || go.destroyed || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
            {
                if (mb.awakened || !mb.go.activeInHierarchy) continue;
                if (loading) pending.Add(mb);
                else Awake(mb);
            }
        }

        internal static Object Find(Type type)
        {
            foreach (GameObject go in scene)
            {
                if (go.destroyed || !go.activeInHierarchy || go.IsPrefab) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) return c;
            }
            foreach (ScriptableObject so in assets)
                if (!so.destroyed && type.IsInstanceOfType(so)) return so;
            return null;
        }

        static void Hierarchy(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children) Hierarchy(child.go, list);
        }

        // ---- Destroy: at once; the object then equals null ----

        internal static void Destroy(Object o)
        {
            // Unity holds destruction until after the current frame's updates; here OnDestroy runs
            // and the object is marked destroyed before this call returns.
            if (ReferenceEquals(o, null) || o.destroyed || o.dying) return;
            if (o is GameObject go)
            {
                List<GameObject> all = new List<GameObject>();
                Hierarchy(go, all);
                foreach (GameObject g in all) g.dying = true;
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awakened) Call(mb, "OnDestroy");
                foreach (GameObject g in all) Kill(g);
                go.transform.parentT?.children.Remove(go.transform);
                scene.RemoveAll(g => g.destroyed);
                touching.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
            }
            else if (o is Transform) { }
            else if (o is Component c)
            {
                c.dying = true;
                if (c is MonoBehaviour mb && mb.awakened) Call(mb, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
                touching.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
            }
            else
            {
                o.destroyed = true;
                if (o is ScriptableObject so) assets.Remove(so);
            }
        }

        // ---- messages ----

        static MethodInfo Method(Type type, string name, bool withCollider)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            Type[] args = withCollider ? new[] { typeof(Collider) } : Type.EmptyTypes;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (m != null) break;
            }
            methods[(type, name)] = m;
            return m;
        }

        static void Call(Object target, string name, Collider other = null)
        {
            MethodInfo m = Method(target.GetType(), name, other != null);
            if (m == null) return;
            object result;
            try
            {
                result = m.Invoke(target, other != null ? new object[] { other } : null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
        }

        internal static void Report(Exception e)
        {
            Console.WriteLine(e.ToString());
            Errors.Add(e);
        }

        static void Awake(Object o)
        {
            if (o.awakened) return;
            o.awakened = true;
            Call(o, "Awake");
        }

        static void StartBehaviour(MonoBehaviour mb)
        {
            mb.started = true;
            Call(mb, "Start");
        }

        static bool Alive(MonoBehaviour mb) => !mb.destroyed && mb.awakened && mb.enabled && mb.go.activeInHierarchy;

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in scene.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || go.IsPrefab) continue;
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb && Alive(mb)) list.Add(mb);
            }
            return list;
        }

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour mb in Live())
            {
                if (Alive(mb) && !mb.started) StartBehaviour(mb);
                if (Alive(mb)) Call(mb, name);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Console.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs to the next yield. null, AsyncOperation and the like resume at the next frame's step;
        // WaitForEndOfFrame yielded before this frame's step resumes in it; a nested IEnumerator runs inside.
        static void Step(Coroutine co)
        {
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; break; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; break; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = y as Coroutine;
                co.resumeFrame = y is WaitForEndOfFrame && !steppingCoroutines ? frame : frame + 1;
                break;
            }
            if (co.done) coroutines.Remove(co);
        }

        static void StepCoroutines()
        {
            steppingCoroutines = true;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                if (co.resumeFrame > frame || (co.waitFor != null && !co.waitFor.done)) continue;
                Step(co);
            }
            steppingCoroutines = false;
        }

        // ---- physics ----

        static IEnumerable<GameObject> Physical()
        {
            foreach (GameObject go in scene.ToArray())
                if (!go.destroyed && go.activeInHierarchy && !go.IsPrefab) yield return go;
        }

        static void MoveBodies()
        {
            float dt = Time.fixedDeltaTime;
            foreach (GameObject go in Physical())
            {
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb == null) continue;
                // Only gravity and velocity move a body; Unity's physics would also apply drag,
                // mass and collision response.
                if (rb.useGravity) rb.velocity += Physics.gravity * dt;
                go.transform.position += rb.velocity * dt;
            }
        }

        struct Box
        {
            public Vector3 c, a0, a1, a2;
            public float h0, h1, h2, r;
        }

        static Box MakeBox(BoxCollider b)
        {
            Transform t = b.transform;
            Quaternion q = t.rotation;
            Vector3 s = t.lossyScale;
            Box box = new Box
            {
                c = t.TransformPoint(b.center),
                a0 = q * Vector3.right, a1 = q * Vector3.up, a2 = q * Vector3.forward,
                h0 = MathF.Abs(b.size.x * s.x) * 0.5f, h1 = MathF.Abs(b.size.y * s.y) * 0.5f, h2 = MathF.Abs(b.size.z * s.z) * 0.5f,
            };
            box.r = MathF.Sqrt(box.h0 * box.h0 + box.h1 * box.h1 + box.h2 * box.h2);
            return box;
        }

        static float Extent(in Box b, Vector3 l) =>
            b.h0 * MathF.Abs(Vector3.Dot(b.a0, l)) + b.h1 * MathF.Abs(Vector3.Dot(b.a1, l)) + b.h2 * MathF.Abs(Vector3.Dot(b.a2, l));

        // Separating-axis test of two oriented boxes.
        static bool Overlap(in Box a, in Box b)
        {
            Vector3 d = b.c - a.c;
            if (d.sqrMagnitude > (a.r + b.r) * (a.r + b.r)) return false;
            Vector3[] ua = { a.a0, a.a1, a.a2 }, ub = { b.a0, b.a1, b.a2 };
            List<Vector3> axes = new List<Vector3>(ua);
            axes.AddRange(ub);
            foreach (Vector3 x in ua)
                foreach (Vector3 y in ub)
                    axes.Add(Vector3.Cross(x, y));
            foreach (Vector3 l in axes)
            {
                if (l.sqrMagnitude < 1e-10f) continue;
                if (MathF.Abs(Vector3.Dot(d, l)) > Extent(a, l) + Extent(b, l) + 1e-6f) return false;
            }
            return true;
        }

        // OnTriggerEnter on the first step of an overlap, OnTriggerStay on later ones, to both sides.
        static void Triggers()
        {
            // Unlike Unity, any two enabled, overlapping box colliders on different objects get
            // trigger messages, with no isTrigger flag or Rigidbody needed, and OnTriggerExit is
            // never sent.
            List<BoxCollider> cols = new List<BoxCollider>();
            foreach (GameObject go in Physical())
                foreach (Component c in go.components)
                    if (c is BoxCollider b && b.enabled) cols.Add(b);
            Box[] boxes = new Box[cols.Count];
            for (int i = 0; i < cols.Count; i++) boxes[i] = MakeBox(cols[i]);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(BoxCollider, BoxCollider, bool)> events = new List<(BoxCollider, BoxCollider, bool)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    if (cols[i].go == cols[j].go || !Overlap(boxes[i], boxes[j])) continue;
                    (Collider, Collider) key = (cols[i], cols[j]);
                    now.Add(key);
                    events.Add((cols[i], cols[j], !touching.Contains(key)));
                }
            touching = now;
            foreach ((BoxCollider a, BoxCollider b, bool enter) in events)
            {
                string name = enter ? "OnTriggerEnter" : "OnTriggerStay";
                SendTrigger(a.go, name, b);
                SendTrigger(b.go, name, a);
            }
        }

        static void SendTrigger(GameObject go, string name, Collider other)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.destroyed || other.destroyed || !go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && Alive(mb))
                {
                    if (!mb.started) StartBehaviour(mb);
                    if (Alive(mb)) Call(mb, name, other);
                }
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go:
                    return CloneGameObject(go);
                case Component c:
                    return CloneGameObject(c.go).components[c.go.components.IndexOf(c)];
                case ScriptableObject so:
                    ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    CopyFields(so, copy, null);
                    copy.name = so.name + "(Clone)";
                    Register(copy);
                    return copy;
                case Material m:
                    return new Material(m);
                default:
                    Object o = original.CloneRaw();
                    o.destroyed = o.dying = o.awakened = o.started = false;
                    return o;
            }
        }

        // The clone is a scene object; references into the cloned hierarchy point to the clones,
        // and each renderer gets its own copy of its material.
        static GameObject CloneGameObject(GameObject root)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> originals = new List<GameObject>();
            Hierarchy(root, originals);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            foreach (GameObject og in originals)
            {
                GameObject ng = new GameObject(og.name) { tag = og.tag, activeFlag = og.activeFlag };
                map[og] = ng;
                map[og.transform] = ng.transform;
                Transform ot = og.transform, nt = ng.transform;
                if (og == root)
                {
                    nt.localPosition = ot.position;
                    nt.localRotation = ot.rotation;
                }
                else
                {
                    nt.parentT = (Transform)map[ot.parentT];
                    nt.parentT.children.Add(nt);
                    nt.localPosition = ot.localPosition;
                    nt.localRotation = ot.localRotation;
                }
                nt.localScale = ot.localScale;
                if (ot is RectTransform ort && nt is RectTransform nrt)
                {
                    nrt.sizeDelta = ort.sizeDelta;
                    nrt.anchoredPosition = ort.anchoredPosition;
                }
                foreach (Component c in og.components)
                {
                    if (c is Transform) continue;
                    Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.go = ng;
                    ng.components.Add(nc);
                    map[c] = nc;
                    pairs.Add((c, nc));
                    // Each renderer's material is copied for the clone, where Unity's Instantiate
                    // lets the clone share the original's shared material.
                    if (c is Renderer r && !map.ContainsKey(r.material)) map[r.material] = new Material(r.material);
                }
            }
            GameObject clone = (GameObject)map[root];
            clone.name = root.name + "(Clone)";
            foreach ((Component c, Component nc) in pairs) CopyFields(c, nc, map);
            foreach ((Component _, Component nc) in pairs)
            {
                if (!(nc is MonoBehaviour mb)) continue;
                if (loading) pending.Add(mb);
                else if (mb.go.activeInHierarchy && !mb.destroyed) Awake(mb);
            }
            return clone;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out FieldInfo[] list)) return list;
            List<FieldInfo> all = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                all.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fields[type] = all.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            // Copies every instance field, private ones included, where Unity's Instantiate copies
            // only serialized fields and leaves the rest at their defaults.
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map != null && map.TryGetValue(v, out object mapped)) return mapped;
            if (v is Array a && a.Rank == 1)
            {
                Array copy = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is Events.UnityEvent e) return e.Copy();
            return v;
        }
    }
}
