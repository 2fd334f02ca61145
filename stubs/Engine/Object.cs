// Stand-in of the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        // Engine bookkeeping lives here so that Instantiate's field copy never touches it.
        internal bool destroyed, dying, awakened, started;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        internal Object CloneRaw() => (Object)MemberwiseClone();

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
        public static Object Instantiate(Object original) => Engine.Clone(original);
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static T FindObjectOfType<T>() where T : Object => (T)Engine.Find(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.Find(type);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool prefabRoot;
        readonly Transform trans;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, while Unity gives a new GameObject a
            // plain Transform.
            trans = new RectTransform { go = this };
            components.Add(trans);
            Engine.Register(this);
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform => trans;
        public GameObject gameObject => this;
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (trans.parentT == null || trans.parentT.go.activeInHierarchy);
        internal bool IsPrefab => prefabRoot || (trans.parentT != null && trans.parentT.go.IsPrefab);

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            // Turning an object off notifies nothing here, whereas Unity calls OnDisable on its
            // enabled behaviours.
            if (value) Engine.OnActivated(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));

        // Self first, then the children depth-first in hierarchy order; inactive ones included.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            Collect(list);
            return list.ToArray();
        }

        void Collect<T>(List<T> list)
        {
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            foreach (Transform child in trans.children)
                child.go.Collect(list);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        /// <summary>
        /// Setting enabled only stores the flag; Unity also calls OnEnable or OnDisable when the
        /// value changes on an active object.
        /// </summary>
        public bool enabled { get => isEnabled; set => isEnabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Register(so);
            return so;
        }
    }
}
