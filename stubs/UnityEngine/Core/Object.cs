// Stands in for the Unity engine: Object (names, destruction, null semantics, Instantiate).
using System;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextID = 1;
        internal int m_InstanceID = s_NextID++;
        internal bool m_Destroyed;
        string m_Name = "";

        public string name
        {
            // Reading the name of a destroyed object still returns it here, whereas Unity throws.
            get { Component c = this as Component; return (object)c != null && (object)c.m_GameObject != null ? c.m_GameObject.name : m_Name; }
            set { Component c = this as Component; if ((object)c != null && (object)c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value; }
        }

        public int GetInstanceID() { return m_InstanceID; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { if (other != null && !(other is Object)) return false; return this == (Object)other; }
        public override int GetHashCode() { return m_InstanceID; }

        public static implicit operator bool(Object exists) { return (object)exists != null && !exists.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            if ((object)x == null) return (object)y == null || y.m_Destroyed;
            if ((object)y == null) return x.m_Destroyed;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }

        // The object goes at the end of the frame.
        public static void Destroy(Object obj) { if (obj) Engine.ScheduleDestroy(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false); }
    }

    public class SerializeField : Attribute { }
    /// <summary>
    /// The header text is discarded here; Unity's HeaderAttribute keeps it in its header field.
    /// </summary>
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
