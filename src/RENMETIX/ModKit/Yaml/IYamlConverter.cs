/*
 * Converter contract: CanConvert chooses the types, and FromToken builds a value from a token,
 * given any existing value.
 */
using System;

namespace RENMETIX.ModKit.Yaml
{
    public interface IYamlConverter
    {
        bool CanConvert(Type objectType);
        object FromToken(YamlToken token, Type objectType, object existingValue);
    }
}
