/*
 * Writes a sequence of objects as semicolon-separated CSV: one header row of member names, then
 * one row per object. Columns are the type's public fields and properties, ordered by ColumnOrder
 * and then by name. Each value is converted to a string and quoted only when needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

public static class CsvSerializer
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ColumnOrderAttribute : Attribute
    {
        public int Order { get; }

        public ColumnOrderAttribute(int order)
        {
            Order = order;
        }
    }

    const string CsvSeparator = ";";

    public static void Serialize<T>(TextWriter output, IEnumerable<T> objects)
    {
        IEnumerable<MemberInfo> fields = typeof(T)
            .GetMembers(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
            .Where(mi => new [] { MemberTypes.Field, MemberTypes.Property }.Contains(mi.MemberType))
            .Select(mi => new {mi, orderAttr = (ColumnOrderAttribute)Attribute.GetCustomAttribute(mi, typeof(ColumnOrderAttribute))})
            .OrderBy(a => a.orderAttr?.Order ?? Int32.MaxValue).ThenBy(a => a.mi.Name)
            .Select(a => a.mi);

        output.WriteLine(QuoteRecord(fields.Select(f => f.Name)));

        foreach (T @record in objects)
        {
            output.WriteLine(QuoteRecord(FormatObject(fields, @record)));
        }
    }

    static IEnumerable<string> FormatObject<T>(IEnumerable<MemberInfo> fields, T @record)
    {
        return fields.Select(@field =>
        {
            switch (@field)
            {
                // Convert.ToString gives an empty string for null, which QuoteField then writes as
                // a pair of quotes.
                case FieldInfo fi: return Convert.ToString(fi.GetValue(@record));
                case PropertyInfo pi: return Convert.ToString(pi.GetValue(@record));
                default: throw new Exception("BIG SAD, BIG PROBLEM");
            }
        });
    }

    static string QuoteRecord(IEnumerable<string> @record)
    {
        return string.Join(CsvSeparator, @record.Select(QuoteField).ToArray());
    }

    static string QuoteField(string @field)
    {
        if(string.IsNullOrEmpty(@field))
            return "\"\"";

        // Example: the value a"b is written as "a""b", with the inner quote doubled and the whole
        // field wrapped in quotes.
        if(@field.Contains(CsvSeparator) || @field.Contains("\"") || @field.Contains("\r") || @field.Contains("\n"))
            return '"' + @field.Replace("\"", "\"\"") + '"';

        return @field;
    }
}
