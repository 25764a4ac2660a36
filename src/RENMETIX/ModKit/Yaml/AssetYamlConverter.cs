/*
 * Resolves a YAML scalar into a Unity asset for any field type deriving from UnityEngine.Object. A
 * null token or an empty string gives null, and other non-scalar tokens throw. The path before any
 * '|' is loaded through the Resources loader when it contains "/Resources/", and otherwise through
 * the asset database by its full path. A missing asset is logged and null is returned.
 */
using System;

namespace RENMETIX.ModKit.Yaml
{
    public class AssetYamlConverter : IYamlConverter
    {
        public bool CanConvert(Type objectType)
        {
            return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
        }

        public object FromToken(YamlToken token, Type objectType, object existingValue)
        {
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

            // Strip off |GUID section if present.
            var valueParts = value.Split('|');
            var stripGuid = valueParts[0];

            // Check if it's inside a Resources folder.
            const string resourceStartString = "/Resources/";
            // LastIndexOf picks the innermost Resources folder, so for
            // "Assets/Mod/Resources/Icons/gear.png" the path kept after it is "Icons/gear.png".
            var resourceStart = stripGuid.LastIndexOf(resourceStartString);
            if (resourceStart == -1)
            {
                // Load Unity asset by path.
                var unityAsset = AssetManager.Database.LoadAssetAtPath(stripGuid, objectType);
                if (unityAsset == null)
                {
                    Dbg.LogError($"AssetYamlConverter could not find asset: {stripGuid}");
                }
                return unityAsset;
            }


            var resourcePath = stripGuid.Substring(resourceStart + resourceStartString.Length);
            // The extension after the last dot is dropped for the Resources load by name, so
            // "Icons/gear.png" becomes "Icons/gear".
            var suffixDot = resourcePath.LastIndexOf('.');
            if (suffixDot != -1)
            {
                resourcePath = resourcePath.Substring(0, suffixDot);
            }

            // Load as Resources asset by name.
            var resourceAsset = AssetManager.Resources.Load(resourcePath, objectType);
            if (resourceAsset == null)
            {
                Dbg.LogError($"AssetYamlConverter could not find resource: {resourcePath}");
            }
            return resourceAsset;
        }
    }
}
