// Stand-in for the engine's JSON field rules: JSON members are the fields the engine serializes, under their serialized names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal sealed class FieldContractResolver : DefaultContractResolver
    {
        private readonly JsonConverter _references;

        /// <param name="references">Reads fields of engine object types (and their list items), or null to leave them to the default.</param>
        internal FieldContractResolver(JsonConverter references)
        {
            _references = references;
            IgnoreSerializableInterface = true;
        }

        protected override JsonContract CreateContract(Type objectType) =>
            typeof(Object).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            if (contract.DefaultCreator == null && !objectType.IsAbstract)
                contract.DefaultCreator = () => FormatterServices.GetUninitializedObject(objectType);
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // The engine's own value types (Vector3, Color...) keep the default members.
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly)
                return base.CreateProperties(type, memberSerialization);
            return Serializer.Fields(type).Select(field =>
            {
                var property = CreateProperty(field, MemberSerialization.Fields);
                property.PropertyName = Serializer.FieldName(field);
                property.Readable = property.Writable = true;
                property.Ignored = false;
                var element = field.FieldType.IsArray ? field.FieldType.GetElementType()
                    : field.FieldType.IsGenericType ? field.FieldType.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(field.FieldType))
                    property.Converter = _references;
                else if (element != null && typeof(Object).IsAssignableFrom(element))
                    property.ItemConverter = _references;
                return property;
            }).ToList();
        }
    }
}
