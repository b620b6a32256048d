// Stand-in for the engine's serializer: which fields it keeps, the "fill" of unset fields, and field copies for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Serializer
    {
        private const BindingFlags DeclaredFields =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Nesting limit for serializable classes inside each other.
        private const int MaxDepth = 7;

        // A placeholder's components get placeholders of their own, theirs get none: that bounds the blank objects made.
        // Filled at this level, an object gets no placeholders (as a component added at run time).
        internal const int MaxPlaceholderLevel = 2;

        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        // Fields a scene leaves empty on purpose, by object: no placeholder fills them.
        internal static readonly ConditionalWeakTable<object, HashSet<string>> _empty = new ConditionalWeakTable<object, HashSet<string>>();

        /// <summary>The fields the engine serializes: public or [SerializeField], of a serializable type, on the type and its bases.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (_fields.TryGetValue(type, out var fields))
                return fields;
            var list = new List<FieldInfo>();
            for (var t = type; !IsBase(t); t = t.BaseType)
                list.AddRange(t.GetFields(DeclaredFields).Where(IsSerialized));
            return _fields[type] = list.ToArray();
        }

        /// <summary>The name a field is serialized under; an auto-property's backing field goes by the property's name.</summary>
        internal static string FieldName(FieldInfo field) =>
            field.Name.StartsWith("<") ? field.Name.Substring(1, field.Name.IndexOf('>') - 1) : field.Name;

        /// <summary>
        /// Gives unset serialized fields what deserialization would: "" for strings, empty arrays and lists, new
        /// serializable objects, and blank placeholders for engine objects (named after the field, GameObjects under
        /// the owner). Fields named in <paramref name="given"/> keep their value, but what it holds is filled.
        /// </summary>
        internal static void Fill(object target, GameObject owner, int level, ICollection<string> given, int depth = 0)
        {
            foreach (var field in Fields(target.GetType()))
            {
                var type = field.FieldType;
                var value = field.GetValue(target);
                if (value == null)
                {
                    if (given != null && given.Contains(FieldName(field)) ||
                        _empty.TryGetValue(target, out var empty) && empty.Contains(FieldName(field)))
                        continue;
                    if (type == typeof(string))
                        value = "";
                    else if (type.IsArray)
                        value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (IsList(type))
                        value = Activator.CreateInstance(type);
                    else if (typeof(Object).IsAssignableFrom(type))
                        value = level < MaxPlaceholderLevel ? Placeholder(type, FieldName(field), owner, level + 1) : null;
                    else if (depth < MaxDepth)
                        Fill(value = New(type), owner, level, null, depth + 1);
                    field.SetValue(target, value);
                }
                else if (depth < MaxDepth && IsSerializableClass(type))
                    Fill(value, owner, level, null, depth + 1);
                else if (depth < MaxDepth && value is IList list)
                    foreach (var item in list)
                        if (item != null && IsSerializableClass(item.GetType()))
                            Fill(item, owner, level, null, depth + 1);
            }
        }

        /// <summary>
        /// Copies fields as Instantiate does: the serialized ones of game types, all of the stand-ins' own; lists,
        /// arrays and plain objects become copies, and references into the cloned tree point at the clones.
        /// </summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = source.GetType(); !IsBase(t); t = t.BaseType)
            {
                bool standIn = t.Assembly == typeof(Object).Assembly;
                foreach (var field in t.GetFields(DeclaredFields))
                    if (standIn || IsSerialized(field))
                        field.SetValue(target, Copy(field.GetValue(source), map, depth));
            }
        }

        internal static object New(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return FormatterServices.GetUninitializedObject(type);
            }
        }

        internal static bool IsSerializable(Type type)
        {
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            var element = type.IsArray && type.GetArrayRank() == 1 ? type.GetElementType()
                : IsList(type) ? type.GetGenericArguments()[0] : null;
            if (element != null)
                return !element.IsArray && !IsList(element) && IsSerializable(element);
            return IsSerializableClass(type);
        }

        private static bool IsSerialized(FieldInfo field) =>
            (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsNotSerialized &&
            !field.IsInitOnly && IsSerializable(field.FieldType);

        private static bool IsSerializableClass(Type type) =>
            type.IsClass && !type.IsAbstract && type.IsSerializable && !IsSystem(type) &&
            !typeof(Object).IsAssignableFrom(type);

        private static bool IsSystem(Type type) => type.Namespace != null && type.Namespace.StartsWith("System");

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsBase(Type type) =>
            type == null || type == typeof(object) || type == typeof(ValueType) || type == typeof(Object) ||
            type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour) ||
            type == typeof(ScriptableObject) || type == typeof(Transform);

        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(Copy(array.GetValue(i), map, depth), i);
                    return arrayCopy;
                case IList list when IsList(list.GetType()):
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        listCopy.Add(Copy(item, map, depth));
                    return listCopy;
                case IDictionary dictionary when dictionary.GetType().IsGenericType:
                    var dictionaryCopy = (IDictionary)Activator.CreateInstance(dictionary.GetType());
                    foreach (DictionaryEntry entry in dictionary)
                        dictionaryCopy[entry.Key] = Copy(entry.Value, map, depth);
                    return dictionaryCopy;
            }
            var type = value.GetType();
            // A game's own struct is copied field by field, so references inside it point into the clone too.
            if (type.IsValueType && (type.IsPrimitive || type.IsEnum || type.Assembly == typeof(Object).Assembly) || IsSystem(type) || value is Delegate || depth >= MaxDepth)
                return value;
            var copy = New(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }

        /// <summary>A blank engine object of the type: GameObjects and components under the owner (or outside any scene without one).</summary>
        internal static Object Placeholder(Type type, string name, GameObject owner, int level)
        {
            if (type.IsAbstract || type == typeof(Object))
                return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = owner == null ? GameObject.Asset(name) : new GameObject(name);
                go._placeholder = level;
                if (owner != null)
                    go.transform.SetParent(owner.transform, false);
                return type == typeof(GameObject) ? go : go.FindComponent(type) ?? go.AddComponent(type);
            }
            var asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)New(type);
            asset.name = name;
            if (asset is ScriptableObject)
                Fill(asset, null, level, null);
            return asset;
        }
    }
}
