/*
 * Null-tolerant readers for an element's text or one of its attributes, returning the given
 * default when the element or the attribute is absent.
 */
using System;
using System.Xml.Linq;

namespace Valsato.Core
{
    internal static class XMLUtilityExtension
    {
        public static string GetValue(this XElement element, string defaultValue = null)
        {
            if (element == null)
            {
                return defaultValue;
            }
            return element.Value;
        }

        /// <summary>
        /// A call with a single string, such as GetValue(el, "name"), binds to the overload above,
        /// because C# prefers the candidate that needs no default arguments. To read the attribute,
        /// pass the default explicitly.
        /// </summary>
        public static string GetValue(this XElement element, string attributeName, string defaultValue = null)
        {
            if (element == null)
            {
                return defaultValue;
            }

            XAttribute attribute = element.Attribute(attributeName);
            if (attribute == null)
            {
                return defaultValue;
            }
            return attribute.Value;
        }

        public static int GetValue(this XElement element, int defaultValue = 0)
        {
            if (element == null)
            {
                return defaultValue;
            }

            int value = defaultValue;
            // TryParse sets value to 0 when parsing fails, so text such as "abc" with a default of
            // 5 returns 0, not 5. The default applies only when the element is missing.
            int.TryParse(element.Value, out value);

            return value;
        }

        public static int GetValue(this XElement element, string attributeName, int defaultValue = 0)
        {
            if (element == null)
            {
                return defaultValue;
            }
            
            XAttribute attribute = element.Attribute(attributeName);
            if (attribute == null)
            {
                return defaultValue;
            }

            int value = defaultValue;
            // As above, an attribute that does not parse as an int yields 0 rather than
            // defaultValue.
            int.TryParse(attribute.Value, out value);

            return value;
        }
    }
}
