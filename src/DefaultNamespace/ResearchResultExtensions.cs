/*
 * Returns the text of a MaterialResearchResult value's Description attribute, found by reflection
 * on the enum field of the same name, or the value's name when that field has no such attribute.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace DefaultNamespace
{
    public static class ResearchResultExtensions
    {
        public static string GetDescription(this MaterialResearchResult e)
        {
            var description = e.GetType()
                .GetTypeInfo()
                .GetMember(e.ToString())
                .FirstOrDefault(member => member.MemberType == MemberTypes.Field)?
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault() as DescriptionAttribute;

            return description?.Description ?? e.ToString();
        }
    }
}
