/*
 * Returns the text of the DescriptionAttribute on an enum member, found by reflection.
 */
using System;
using System.Web;
using System.ComponentModel;
using System.Reflection;
 

namespace BelreTra.Util
{
    public class EnumAttribute
    {
        public static string GetDescription(System.Enum value)
        {
            Type type = value.GetType();
            // Returns null when the value matches no single named member, as with an undefined
            // number or combined flags, or when the member has no DescriptionAttribute.
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr = Attribute.GetCustomAttribute(field,
                        typeof(DescriptionAttribute), false) as DescriptionAttribute;
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            return null;
        }
    }
}
