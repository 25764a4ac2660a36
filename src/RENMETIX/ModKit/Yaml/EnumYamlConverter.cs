using System;
using System.Reflection;

namespace RENMETIX.ModKit.Yaml
{
    /// <summary>
    /// Non-flag enums only; flag enums go to EnumFlagsYamlConverter, so the two CanConvert checks
    /// never overlap.
    /// </summary>
    public class EnumYamlConverter : IYamlConverter
    {
        public bool CanConvert(Type objectType)
        {
            return objectType.IsEnum && objectType.GetCustomAttribute<FlagsAttribute>() == null;
        }

        public object FromToken(YamlToken token, Type objectType, object existingValue)
        {
            // This converter is for regular non-flag enums.
            if (token.Type != YamlToken.TokenType.Value)
            {
                // A null token throws here, unlike the flags converter, which returns the default.
                throw new Exception("Expected a value token");
            }

            var value = (token as YamlValue).Value;
            if (string.IsNullOrEmpty(value))
            {
                // Returns null for an enum type; what the caller does with that depends on
                // Populate.
                return null;
            }

            // Do a parse. We ignore failures here and leave that member set to the object default/null.
            try
            {
                // Case-insensitive, and numeric strings are accepted, including values not defined
                // in the enum.
                return Enum.Parse(objectType, value, true);
            }
            catch
            {
                // Return default value for that type of enum.
                return Activator.CreateInstance(objectType);
            }
        }
    }

    /// <summary>
    /// Reads "A|B|C" style flag lists, combining each parsed item with bitwise OR.
    /// </summary>
    public class EnumFlagsYamlConverter : IYamlConverter
    {
        public bool CanConvert(Type objectType)
        {
            return objectType.IsEnum && objectType.GetCustomAttribute<FlagsAttribute>() != null;
        }

        public object FromToken(YamlToken token, Type objectType, object existingValue)
        {
            if (token.Type == YamlToken.TokenType.Null)
            {
                // Return default value for that type of enum.
                return Activator.CreateInstance(objectType);
            }

            // This converter is for enum FLAG enums which contain multiple values.
            // We could just pass this straight to the enum parse, but it unhelpfully chokes on negative values.
            // So we need to write this manual parser code and use Enum.ToObject to turn the various ints into enum values if set.
            if (token.Type != YamlToken.TokenType.Value)
            {
                throw new Exception("Expected a value token");
            }

            var value = (token as YamlValue).Value;
            if (string.IsNullOrEmpty(value))
            {
                return Activator.CreateInstance(objectType);
            }

            var enumUnderlyingType = Enum.GetUnderlyingType(objectType);
            var zero = Activator.CreateInstance(objectType);
            // Every enum's default is zero, so this starts the accumulator at 0.
            long longEnumValue = (Int64)Convert.ChangeType(zero, typeof(Int64));

            var items = value.Split('|');
            foreach (var item in items)
            {
                try
                {
                    var parsedValue = Enum.Parse(objectType, item, true);
                    // Widening to Int64 lets every underlying type share one accumulator; an
                    // unparseable item is skipped and the rest still apply, so "Read|Bogus|Write"
                    // yields Read|Write.
                    longEnumValue |= (Int64)Convert.ChangeType(parsedValue, typeof(Int64));
                }
                catch
                {
                }
            }

            // Converts back to the underlying type first; a ulong enum with the top bit set would
            // overflow in ChangeType and throw.
            var result = Enum.ToObject(objectType, Convert.ChangeType(longEnumValue, enumUnderlyingType));
            if (result == null)
            {
                return Activator.CreateInstance(objectType);
            }

            return result;
        }
    }
}
