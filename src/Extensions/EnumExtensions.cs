/*
 * Parses an enum member name ignoring case. A non-enum T or no match gives default(T), which for
 * an enum is the value 0.
 */
using System;
using System.Linq;

namespace InstallerAPI.Extensions
{
    public static class EnumExtensions
    {
        public static T ToEnumValue<T>(this string enumValueName)
        {
            var type = typeof(T);
            if (type.IsEnum)
                return Enum.GetValues(type).Cast<T>().FirstOrDefault(
                    v => StringComparer.OrdinalIgnoreCase.Equals(
                    v.ToString(), enumValueName));

            return default;
        }
    }
}
