/*
 * Database of asset bundle entries, each with a path, a type string and an isAsset flag. loadFrom
 * reads a whole JSON file and deserializes it with Newtonsoft.Json.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace RENMETIX
{
    [NoStrip]
    public sealed class AssetBundleDB
    {
        public struct Entry
        {
            public string path;
            public string type;
            public bool isAsset;
        }

        public List<Entry> entries = new List<Entry>();

        /// <summary>
        /// A public parameterless constructor for JSON deserialization.
        /// </summary>
        [NoStrip]
        public AssetBundleDB() { }

        public static AssetBundleDB loadFrom(string path)
        {
            var jsonContents = File.ReadAllText(path);
            return JsonConvert.DeserializeObject<AssetBundleDB>(jsonContents);
        }
    }
}
