/*
 * Reads typed values from LINQ to XML elements and attributes, and loads and saves whole
 * documents. The Get methods return a caller default when the node is missing or its text does not
 * parse. The TryGet methods report either failure as false, with false, zero or null as the
 * result. Doubles are parsed with the invariant culture and ints with the current culture. Load
 * and save failures are shown through Global.Error and returned as null or false instead of an
 * exception.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace DASY
{
    static class Xml
    {
        /// <summary>
        /// A missing attribute yields an empty text, which bool.TryParse rejects, so the default is
        /// returned. "True" and "false" are accepted in any letter case.
        /// </summary>
        public static bool GetBool(XAttribute attribute, bool @default)
        {
            bool result;
            var text = GetString(attribute, string.Empty);
            if (!bool.TryParse(text, out result))
            {
                return @default;
            }

            return result;
        }

        /// <summary>
        /// For an element, the text is its Value: all descendant text joined together.
        /// </summary>
        public static bool GetBool(XElement element, bool @default)
        {
            bool result;
            var text = GetString(element, string.Empty);
            if (!bool.TryParse(text, out result))
            {
                return @default;
            }

            return result;
        }

        /// <summary>
        /// Parses with the invariant culture, in which XElement writes numbers, so a file reads
        /// back the same whatever the decimal separator of the machine.
        /// </summary>
        public static double GetDouble(XElement element, double @default)
        {
            double result;
            var text = GetString(element, string.Empty);
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return @default;
            }

            return result;
        }

        /// <summary>
        /// Example: "1.5" reads as 1.5, while "1,5" fails and returns the default on every machine.
        /// </summary>
        public static double GetDouble(XAttribute attribute, double @default)
        {
            double result;
            var text = GetString(attribute, string.Empty);
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return @default;
            }

            return result;
        }

        /// <summary>
        /// "12.0" or "1e3" does not parse as an int, so the default is returned.
        /// </summary>
        public static int GetInt(XAttribute attribute, int @default)
        {
            int result;
            var text = GetString(attribute, string.Empty);
            if (!int.TryParse(text, out result))
            {
                return @default;
            }

            return result;
        }

        public static int GetInt(XElement element, int @default)
        {
            int result;
            var text = GetString(element, string.Empty);
            if (!int.TryParse(text, out result))
            {
                return @default;
            }

            return result;
        }

        /// <summary>
        /// A missing element gives the default, while an empty element gives "", so callers can
        /// tell the two apart.
        /// </summary>
        public static string GetString(XElement element, string @default)
        {
            if (element == null)
            {
                return @default;
            }

            return element.Value;
        }

        public static string GetString(XAttribute attribute, string @default)
        {
            if (attribute == null)
            {
                return @default;
            }

            return attribute.Value;
        }

        /// <summary>
        /// Any exception from the load, such as an absent file or malformed XML, is reported and
        /// turned into null, so callers must check the result.
        /// </summary>
        public static XDocument LoadXml(string fileName)
        {
            XDocument result;
            try
            {
                result = XDocument.Load(fileName);
            }
            catch (Exception ex)
            {
                Global.Error("Load XML file", string.Format("Can not load XML file: {0}\n{1}", fileName, ex.Message), true);
                return null;
            }

            return result;
        }

        /// <summary>
        /// The document always carries a 1.0, utf-8, standalone declaration; a comment is placed
        /// before the root only when the text is non-empty.
        /// </summary>
        public static bool SaveXml(XElement rootNode, string comment, string fileName)
        {
            var document = !string.IsNullOrEmpty(comment) ?
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                    new object[]
                    {
                        new XComment(comment),
                        rootNode
                    }) :
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                    new object[]
                    {
                        rootNode
                    });

            try
            {
                document.Save(fileName);
            }
            catch (Exception ex)
            {
                Global.Error("Save to file", string.Format("Can not save XML file: {0}\n{1}", fileName, ex.Message), true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// False covers both a missing attribute and unparsable text; result is then false either
        /// way.
        /// </summary>
        public static bool TryGetBool(XAttribute attribute, out bool result)
        {
            result = false;

            string text;
            if (!TryGetString(attribute, out text))
            {
                return false;
            }

            if (!bool.TryParse(text, out result))
            {
                return false;
            }

            return true;
        }

        public static bool TryGetBool(XElement element, out bool result)
        {
            result = false;

            string text;
            if (!TryGetString(element, out text))
            {
                return false;
            }

            if (!bool.TryParse(text, out result))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// On failure result is 0, so a stored 0 is distinguished only by the return value.
        /// </summary>
        public static bool TryGetDouble(XElement element, out double result)
        {
            result = 0;

            string text;
            if (!TryGetString(element, out text))
            {
                return false;
            }

            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return false;
            }

            return true;
        }

        public static bool TryGetDouble(XAttribute attribute, out double result)
        {
            result = 0;
            
            string text;
            if (!TryGetString(attribute, out text))
            {
                return false;
            }

            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return false;
            }

            return true;
        }

        public static bool TryGetInt(XAttribute attribute, out int result)
        {
            result = 0;

            string text;
            if (!TryGetString(attribute, out text))
            {
                return false;
            }

            if (!int.TryParse(text, out result))
            {
                return false;
            }

            return true;
        }

        public static bool TryGetInt(XElement element, out int result)
        {
            result = 0;

            string text;
            if (!TryGetString(element, out text))
            {
                return false;
            }

            if (!int.TryParse(text, out result))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A present but empty element returns true with "".
        /// </summary>
        public static bool TryGetString(XElement element, out string value)
        {
            value = null;

            if (element == null)
            {
                return false;
            }

            value = element.Value;
            return true;
        }

        public static bool TryGetString(XAttribute attribute, out string value)
        {
            value = null;

            if (attribute == null)
            {
                return false;
            }

            value = attribute.Value;
            return true;
        }
    }
}
