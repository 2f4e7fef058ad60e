using System;
using System.ComponentModel;
using System.Reflection;

namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// Helpers for enum members.
    /// </summary>
    public static class EnumUtils
    {
        /// <summary>
        /// The text of the member's Description attribute, or its name when it has none.
        /// </summary>
        public static string GetEnumDescriptionAttributeValue(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description != null ? description.Description : value.ToString();
        }
    }
}
