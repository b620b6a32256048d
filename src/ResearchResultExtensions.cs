/*
 * Turns a RouteStepResult value into display text. It uses reflection to read the
 * DescriptionAttribute on the enum field whose name matches the value, and falls back to the
 * value's name when that field has no such attribute.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;

public static class ResearchResultExtensions
{
    public static string GetDescription(this RouteStepResult e)
    {
        return (e.GetType()
           .GetTypeInfo()
           .GetMember(e.ToString())
           .FirstOrDefault(member => member.MemberType == MemberTypes.Field)
           .GetCustomAttributes(typeof(DescriptionAttribute), false)
           .SingleOrDefault()
           as DescriptionAttribute)
           ?.Description ?? e.ToString();
    }
}
