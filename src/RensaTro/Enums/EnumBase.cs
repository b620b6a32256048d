using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RensaTro.Enums
{
    /// <summary>
    /// A named content id. Definitions and save data hold the long; each subclass lists the ids
    /// the code and the game's data name as static fields. Ids are unique across all subclasses,
    /// because IdTranslator keeps every kind in one dictionary.
    /// </summary>
    public abstract class EnumBase
    {
        private readonly long _id;

        protected EnumBase(long id)
        {
            _id = id;
        }

        public static implicit operator long(EnumBase value) => value._id;

        /// <summary>
        /// Field name and id of every public static field of type T.
        /// </summary>
        protected static IEnumerable<KeyValuePair<string, long>> GetKeyValuePairs<T>() where T : EnumBase
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(T))
                .Select(f => new KeyValuePair<string, long>(f.Name, (T)f.GetValue(null)));
        }
    }
}
