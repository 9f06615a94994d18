// Stands in for the Unity engine: GameObject (components, active state, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;

        /// <summary>
        /// Any string is accepted as tag here, whereas Unity throws when a tag is set that is not
        /// defined in the Tag Manager.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform);
            m_Transform = (Transform)Engine.Attach(this, transformType);
            Engine.Register(this);
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform))
                    AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            Engine.ChangeActive(this, () => m_ActiveSelf = value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform)) Engine.ReplaceTransform(this);
                return m_Transform;
            }
            // RequireComponent attributes are not followed and a second Transform is attached if
            // asked for, whereas Unity adds the required components first and refuses a second
            // Transform.
            Component c = Engine.Attach(this, componentType);
            Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            List<T> list = new List<T>();
            Collect(m_Transform, false, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(m_Transform, includeInactive, list, false);
            return list.ToArray();
        }

        // Depth first, the object before its children, children in sibling order.
        static bool Collect<T>(Transform t, bool includeInactive, List<T> list, bool first)
        {
            if (!includeInactive && !t.m_GameObject.activeInHierarchy) return false;
            foreach (Component c in t.m_GameObject.m_Components)
                if (c is T found)
                {
                    list.Add(found);
                    if (first) return true;
                }
            foreach (Transform child in t.m_Children)
                if (Collect(child, includeInactive, list, first)) return true;
            return false;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, options); }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool fromRoot = name.StartsWith("/");
            int first = fromRoot ? 1 : 0;
            return Engine.FindActive(go =>
            {
                Transform t = go.m_Transform;
                int i = parts.Length - 1;
                while (i >= first && (object)t != null && t.m_GameObject.name == parts[i]) { t = t.m_Parent; i--; }
                return i < first && (!fromRoot || (object)t == null);
            });
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
