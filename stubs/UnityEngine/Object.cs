// Stand-in for UnityEngine.Object (Unity engine): names, the "destroyed is null" comparisons,
// Destroy at the end of the frame, FindObjectOfType(s) over the active scene in creation order,
// and Instantiate, which deep-copies a hierarchy with its serialized fields as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public string name
        {
            get { return this is Component c && c.owner is not null ? c.owner.name : objectName; }
            set
            {
                if (this is Component c && c.owner is not null)
                    c.owner.name = value;
                else
                    objectName = value;
            }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static implicit operator bool(Object exists)
        {
            return exists is not null && !exists.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = x, yAlive = y;
            if (!xAlive || !yAlive)
                return xAlive == yAlive;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static void Destroy(Object obj)
        {
            if (!obj)
                return;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
                return;
            }
            Player.QueueDestroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            return found.Length > 0 ? (T)found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }

        // The array's element type is the asked type, so callers may cast it "as Button[]".
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Player.objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c))
                        found.Add(c);
            }
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < result.Length; i++)
                result[i] = found[i];
            return result;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, position, rotation);
        }

        private static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component component ? component.owner : original as GameObject;
            if (source is null)
            {
                // A shallow copy: every reference field, such as a list or a [Serializable]
                // object, is shared with the original, whereas Unity's Instantiate copies a
                // non-GameObject asset's serialized data into new objects.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Copier copier = new Copier();
            GameObject clone = copier.CopyTree(source);
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = position ?? source.transform.position;
            clone.transform.localRotation = position.HasValue ? rotation : source.transform.rotation;
            copier.CopyFields();
            Player.RefreshTree(clone);
            return (Object)copier.map[original];
        }

        // Copies a GameObject hierarchy: references to Objects inside it go to the copies, plain
        // [Serializable] data is deep-copied, delegates bound to copied components are re-bound.
        private sealed class Copier
        {
            internal readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            private readonly List<Component> sources = new List<Component>();

            internal GameObject CopyTree(GameObject source)
            {
                GameObject copy = new GameObject(source.name);
                copy.layer = source.layer;
                copy.tag = source.tag;
                copy.activeSelfValue = source.activeSelf;
                map[source] = copy;
                map[source.transform] = copy.transform;
                copy.transform.localPosition = source.transform.localPosition;
                copy.transform.localRotation = source.transform.localRotation;
                copy.transform.localScale = source.transform.localScale;
                foreach (Component c in source.components)
                {
                    if (c is Transform)
                        continue;
                    map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                    sources.Add(c);
                }
                foreach (Transform child in source.transform.children)
                    CopyTree(child.gameObject).transform.Reparent(copy.transform);
                return copy;
            }

            internal void CopyFields()
            {
                foreach (Component c in sources)
                {
                    CopyFields(c, map[c]);
                    if (c is Behaviour b)
                        ((Behaviour)map[c]).enabledValue = b.enabledValue;
                }
            }

            private void CopyFields(object from, object to)
            {
                for (Type t = from.GetType(); t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                    && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    bool builtIn = t.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (builtIn ? IsSerializable(f.FieldType, true) : IsSerialized(f))
                            f.SetValue(to, Copy(f.GetValue(from)));
                }
            }

            // Unity's rule for script fields: public or [SerializeField], of a serializable type.
            // The stand-ins' own fields are all kept, as Unity keeps a built-in component's state,
            // delegates included; collections and objects of other kinds stay the new instance's own.
            private static bool IsSerialized(FieldInfo f)
            {
                return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly
                    && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType, false);
            }

            private static bool IsSerializable(Type t, bool builtIn)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                    return true;
                if (t.IsArray)
                    return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), builtIn);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    return IsSerializable(t.GetGenericArguments()[0], builtIn);
                if (builtIn && (t.IsValueType || typeof(Delegate).IsAssignableFrom(t)))
                    return true;
                if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
                    return true;
                return IsPlainData(t);
            }

            // [Serializable] classes and structs of the game, and of the stand-ins (also through a base).
            private static bool IsPlainData(Type t)
            {
                if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.Assembly == typeof(object).Assembly)
                    return false;
                if (t.Assembly != typeof(Object).Assembly)
                    return t.IsDefined(typeof(SerializableAttribute), false);
                for (; t != null; t = t.BaseType)
                    if (t.IsDefined(typeof(SerializableAttribute), false))
                        return true;
                return false;
            }

            private object Copy(object value)
            {
                // A null field of a [Serializable] class type stays null in the copy, whereas
                // Unity's serializer gives such a field a fresh instance.
                if (value == null)
                    return null;
                if (value is Object)
                    return map.TryGetValue(value, out object mapped) ? mapped : value;
                if (value is Delegate d)
                    return Retarget(d);
                Type t = value.GetType();
                if (t.IsPrimitive || t.IsEnum || value is string)
                    return value;
                // Through the map, two fields that hold the same plain object still share one
                // copy, and cycles end here; Unity writes each such reference out on its own, so
                // the clone would get a separate copy per field.
                if (map.TryGetValue(value, out object done))
                    return done;
                if (value is Array array)
                {
                    Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                    map[value] = copy;
                    for (int i = 0; i < array.Length; i++)
                        copy.SetValue(Copy(array.GetValue(i)), i);
                    return copy;
                }
                if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    IList copy = (IList)Activator.CreateInstance(t);
                    map[value] = copy;
                    foreach (object item in list)
                        copy.Add(Copy(item));
                    return copy;
                }
                if (t.IsValueType && t.Assembly == typeof(Object).Assembly || !IsPlainData(t))
                    return value;
                object data = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
                    ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
                map[value] = data;
                CopyFields(value, data);
                return data;
            }

            private Delegate Retarget(Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    Delegate bound = part;
                    if (part.Target is Object && map.TryGetValue(part.Target, out object target))
                        bound = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                    result = Delegate.Combine(result, bound);
                }
                return result;
            }
        }
    }
}
