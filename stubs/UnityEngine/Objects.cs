// Stand-in for Unity's object model (the engine is not here): Object, GameObject, components, the Transform hierarchy,
// Instantiate/Destroy and the small components the scripts touch (Animator, AudioSource, CanvasGroup, Camera, Sprite,
// AudioClip). It keeps names, active flags, positions with a z rotation only, sizes and "fake null" for destroyed objects;
// it draws nothing, plays no sound or animation, ignores scale for positions and destroys at once, not at the end of a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public override string ToString() => name + " (" + GetType().Name + ")";

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>
        /// Instantiate keeps the original's name on the copy. Unity appends "(Clone)" to it.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);

        /// <summary>
        /// The object and its children are marked destroyed at once, so they compare equal to null
        /// straight after the call. Unity waits until the end of the frame. A Transform is ignored
        /// here without a message, whereas Unity logs an error for it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null || obj is Transform)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.transform.Attach(null);
                go.Kill();
            }
            else if (obj is Component c)
            {
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            Engine.Prune();
        }

        // A GameObject, or a Component's GameObject, cloned with its hierarchy
        static Object Clone(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Value is Component c && c is not Transform)
                {
                    for (Type type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                    {
                        foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            f.SetValue(c, Remap(f.GetValue(pair.Key), map));
                        }
                    }
                }
            }
            root.transform.localPos = source.transform.position;
            root.transform.localZ = source.transform.WorldZ;
            Engine.AwakeTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.active = source.active;
            var from = (RectTransform)source.transform;
            var to = (RectTransform)go.transform;
            map[source] = go;
            map[from] = to;
            to.localPos = from.localPos;
            to.localZ = from.localZ;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            to.Attach(parent);
            foreach (Component c in source.comps)
            {
                if (c is not Transform)
                {
                    Component made = go.Attach(c.GetType());
                    map[c] = made;
                    if (c is Behaviour b)
                    {
                        ((Behaviour)made).enabled = b.enabled;
                    }
                }
            }
            foreach (Transform child in from.children)
            {
                CopyTree(child.go, to, map);
            }
            return go;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is null)
            {
                return null;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Array a && a.Rank == 1)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(Remap(a.GetValue(i), map), i);
                }
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(Remap(item, map));
                }
                return list;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true;
        readonly bool live;
        readonly RectTransform t;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            this.live = live;
            t = new RectTransform();
            t.go = this;
            comps.Add(t);
            if (live)
            {
                Engine.objects.Add(this);
            }
        }

        public Transform transform => t;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (t.parentT is null || t.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                if (value)
                {
                    Engine.AwakeTree(this);
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return t;
            }
            Component c = Attach(type);
            if (c is Behaviour b)
            {
                Engine.Wake(b);
            }
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (live && c is Behaviour b)
            {
                Engine.Register(b);
            }
            return c;
        }

        internal void Kill()
        {
            destroyed = true;
            foreach (Component c in comps)
            {
                c.destroyed = true;
            }
            foreach (Transform child in t.children)
            {
                child.go.Kill();
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => comps.Find(type.IsInstanceOfType);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Gather(this, found, includeInactive);
            return found.ToArray();
        }

        static void Gather<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (includeInactive || go.activeInHierarchy)
            {
                foreach (Component c in go.comps)
                {
                    if (c is T item)
                    {
                        found.Add(item);
                    }
                }
                foreach (Transform child in go.t.children)
                {
                    Gather(child.go, found, includeInactive);
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public override string name
        {
            get { return go?.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>() => go.GetComponent<T>();

        public Component GetComponent(Type type) => go.GetComponent(type);

    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken;
        internal bool started;
        internal long order;
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal float localZ;
        public Vector3 localScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value); }
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            for (Transform up = p; up is not null; up = up.parentT)
            {
                if (ReferenceEquals(up, this))
                {
                    return;
                }
            }
            Vector3 pos = position;
            float z = WorldZ;
            Attach(p);
            if (worldPositionStays)
            {
                position = pos;
                WorldZ = z;
            }
            Engine.AwakeTree(go);
        }

        internal void Attach(Transform p)
        {
            if (ReferenceEquals(p, parentT))
            {
                return;
            }
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
        }

        internal float WorldZ
        {
            get { return localZ + (parentT is null ? 0f : parentT.WorldZ); }
            set { localZ = value - (parentT is null ? 0f : parentT.WorldZ); }
        }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            double r = degrees * Math.PI / 180.0, c = Math.Cos(r), s = Math.Sin(r);
            return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get { return parentT is null ? localPos : parentT.position + Turn(localPos, parentT.WorldZ); }
            set { localPos = parentT is null ? value : Turn(value - parentT.position, -parentT.WorldZ); }
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(0f, 0f, WorldZ); }
            set { WorldZ = value.eulerAngles.z; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { WorldZ = value.z; }
        }

        /// <summary>
        /// Only the z angle is applied and x and y are dropped. Unity rotates about all three axes.
        /// </summary>
        public void Rotate(Vector3 eulers) => localZ += eulers.z;

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Each trigger is appended and stays in the list, since no transition ever consumes it. In
        /// Unity a trigger resets once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        public int oneShotsPlayed { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        /// <summary>
        /// The clip argument is ignored and only a counter goes up; no sound plays.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => oneShotsPlayed++;
    }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts = true;
    }

    public class Camera : Behaviour
    {
        static Camera camera;

        /// <summary>
        /// A camera is created the first time this is read, on an object kept out of the engine's
        /// object list. Unity instead returns the first enabled camera tagged MainCamera, or null
        /// if there is none.
        /// </summary>
        public static Camera main => camera ??= (Camera)new GameObject("Main Camera", false).Attach(typeof(Camera));

        /// <summary>
        /// The position comes back unchanged. Unity projects a screen position through the camera
        /// into world space.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}
