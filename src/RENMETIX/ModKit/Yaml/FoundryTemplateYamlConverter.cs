using System;
using System.Reflection;

namespace RENMETIX.ModKit.Yaml
{
    /// <summary>
    /// Template fields in YAML hold the referenced asset's identifier, not inline data.
    /// </summary>
    public class FoundryTemplateYamlConverter : IYamlConverter
    {
        public bool CanConvert(Type objectType)
        {
            return typeof(FoundryTemplate).IsAssignableFrom(objectType);
        }

        public object FromToken(YamlToken token, Type objectType, object existingValue)
        {
            // The yaml is a named reference to an asset.. so just do the look up!
            if (token.Type == YamlToken.TokenType.Null)
            {
                return null;
            }

            if (token.Type != YamlToken.TokenType.Value)
            {
                throw new Exception("Expected a value token");
            }

            var value = (token as YamlValue).Value;
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // getAsset is found by name and its string parameter, so renaming it breaks this lookup.
            return getAssetMethod.MakeGenericMethod(objectType).Invoke(null, new object[] { value });
        }

        /// <summary>
        /// Resolved once per type load; null here makes every template reference throw.
        /// </summary>
        static readonly MethodInfo getAssetMethod = typeof(AssetManager).GetMethod("getAsset", 1, BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(string) }, null);
    }
}
