// Stands in for the Unity engine: Object.Instantiate, copying a hierarchy with its serialized state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        // Bookkeeping of the engine, never copied.
        static readonly HashSet<string> s_Skip = new HashSet<string> { "m_InstanceID", "m_Destroyed", "m_Name", "m_GameObject", "m_Components", "m_Transform",
            "m_Parent", "m_Children", "m_Awoken", "m_Started", "m_OnEnableCalled" };

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            // An original that is neither a GameObject nor a Component leaves source null and
            // fails in CopyTree, whereas Unity's Instantiate also clones other objects such as
            // ScriptableObjects.
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool building = Engine.s_Building;
            Engine.s_Building = true;
            GameObject root;
            try
            {
                root = CopyTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                root.name = source.name + "(Clone)";
                if ((object)parent == null)
                {
                    root.m_Transform.position = source.m_Transform.position;
                    root.m_Transform.rotation = source.m_Transform.rotation;
                }
                else
                {
                    root.m_Transform.SetParent(parent, false);
                    if (worldPositionStays)
                    {
                        root.m_Transform.position = source.m_Transform.position;
                        root.m_Transform.rotation = source.m_Transform.rotation;
                    }
                }
            }
            finally
            {
                Engine.s_Building = building;
            }
            if (root.activeInHierarchy) Engine.WakeTree(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.isStatic = source.isStatic;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                Component copy;
                if (c is Transform)
                {
                    if (c is RectTransform) Engine.ReplaceTransform(go);
                    copy = go.m_Transform;
                    go.m_Transform.CopyLocalsFrom((Transform)c);
                }
                else copy = Engine.Attach(go, c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childCopy = CopyTree(child.m_GameObject, map);
                childCopy.m_Transform.SetParent(go.m_Transform, false);
            }
            return go;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            // Arrays and lists of any depth count as serializable here, including nested and
            // multidimensional ones, which Unity's serializer does not support.
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.Assembly == s_Engine) return t.IsValueType;
            return !t.IsInterface && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == s_Engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engine ? s_Skip.Contains(f.Name) || typeof(Delegate).IsAssignableFrom(f.FieldType) : !IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field of a Serializable class stays null in the clone, whereas Unity's
            // serializer gives such a field a new default instance.
            if (value == null) return null;
            Type t = value.GetType();
            if (value is Object obj)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            if (value is Events.UnityEventBase) return Activator.CreateInstance(t);
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate) return value;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (t.IsValueType && t.Assembly == s_Engine) return value;
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
