// From the CyvovelPlayer.Wpf assembly (not in this repository): the enumeration markup extension,
// here only its description lookup, which the recorder uses outside the windows.
using System;
using System.ComponentModel;
using System.Reflection;

namespace CyvovelPlayer.Wpf.MarkupExtensions
{
    /// <summary>
    /// Display texts of the members of an enum type: their Description attribute, else their name.
    /// </summary>
    public class EnumerationExtension
    {
        private readonly Type enumType;

        public EnumerationExtension(Type enumType)
        {
            this.enumType = enumType;
        }

        /// <summary>
        /// Takes a member or its name; a name that is no member is returned as it is.
        /// </summary>
        public string GetDescription(object enumValue)
        {
            string name = enumValue.ToString();
            FieldInfo field = enumType.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null)
            {
                return name;
            }
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description != null ? description.Description : name;
        }
    }
}
