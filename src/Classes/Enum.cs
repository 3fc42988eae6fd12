/*
 * Finds an enum member by reflection and returns its [Description] text, falling back to the
 * value's own string form.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Gestor.Classes
{
    /// <summary>Text of an enum value for lists: its [Description], else its name.</summary>
    public static class Enum<T>
    {
        public static string Description(T value)
        {
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Members that share a value all match, so the first of them that has a
                // Description supplies the text.
                if (!f.GetValue(null).Equals(value)) continue;
                var d = (DescriptionAttribute)Attribute.GetCustomAttribute(f, typeof(DescriptionAttribute));
                if (d != null) return d.Description;
            }
            // Values with no described member, such as undefined numbers, end here as their name
            // or number.
            return Convert.ToString(value);
        }
    }
}
