/*
 * Converts a YAML scalar into a primitive or string through Convert.ChangeType with the invariant
 * culture, so "1.5" parses the same in every locale. A null token becomes null only for strings;
 * for other types, and for any non-scalar token, it throws.
 */
using System;
using System.Globalization;

namespace RENMETIX.ModKit.Yaml
{
    public class PrimitiveYamlConverter : IYamlConverter
    {
        public bool CanConvert(Type objectType)
        {
            return objectType.IsPrimitive || objectType == typeof(String);
        }

        public object FromToken(YamlToken token, Type objectType, object existingValue)
        {
            if (token.Type == YamlToken.TokenType.Null && objectType == typeof(string))
            {
                return null;
            }

            if (token.Type != YamlToken.TokenType.Value)
            {
                throw new Exception("Expected a primitive value");
            }

            return Convert.ChangeType((token as YamlValue).Value, objectType, CultureInfo.InvariantCulture);
        }
    }
}
