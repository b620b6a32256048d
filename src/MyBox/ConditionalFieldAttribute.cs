/*
 * Attribute for a single field that stores the names of one or more fields to check, an inverse
 * flag, and comparison values. Every comparison value is turned into its upper-case string form
 * when the attribute is built.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MyBox
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ConditionalFieldAttribute : PropertyAttribute
    {
        public readonly string[] FieldsToCheck;
        public readonly string[] CompareValues;
        public readonly bool Inverse;

        public ConditionalFieldAttribute(string fieldToCheck, bool inverse = false, params object[] compareValues)
        {
            FieldsToCheck = new[] { fieldToCheck };
            Inverse = inverse;
            // Values are kept as upper-case text. For example, true becomes "TRUE" and an enum
            // member becomes its name in capitals.
            CompareValues = compareValues.Select(c => c.ToString().ToUpper()).ToArray();
        }

        public ConditionalFieldAttribute(string[] fieldsToCheck, bool inverse = false, params object[] compareValues)
        {
            FieldsToCheck = fieldsToCheck;
            Inverse = inverse;
            CompareValues = compareValues.Select(c => c.ToString().ToUpper()).ToArray();
        }
    }
}
