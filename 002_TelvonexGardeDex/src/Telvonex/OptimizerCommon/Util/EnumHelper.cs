/*
 * Finds the enum value's member by name through reflection and reads its DescriptionAttribute,
 * returning that text or, if there is none, the value's ToString.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Telvonex.OptimizerCommon.Util
{
    static class EnumHelper
    {
		public static string GetDescription(this Enum value)
		{
			// An undefined or combined value turns into a string that names no member, so fi is
			// null and the name string comes back.
			var fi = value.GetType().GetMember(value.ToString()).FirstOrDefault();
			var attribute = fi == null ? null : fi.GetCustomAttribute(typeof(DescriptionAttribute)) as DescriptionAttribute;
			return attribute != null ? attribute.Description : value.ToString();
		}
		public static bool HasDescription(Enum value)
		{
			var fi = value.GetType().GetMember(value.ToString()).FirstOrDefault();
			var attribute = fi == null ? null : fi.GetCustomAttribute(typeof(DescriptionAttribute)) as DescriptionAttribute;
			return attribute != null;
		}
    }
}
