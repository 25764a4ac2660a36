using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace RENMETIX
{
    /// <summary>
    /// Base template for all templates.
    /// </summary>
    public abstract class FoundryTemplate : ScriptableObject, AssetManager.IAsset
    {
        /// <summary>
        /// includeIngame and includeInBuild feed AssetManager.shouldExcludeAsset. includeInDemo is
        /// only exposed through shouldIncludeInDemo.
        /// </summary>
        [SerializeField] private bool includeIngame = true;     /// True if users can use this from the templates menu.
        [SerializeField] private bool includeInBuild = true;       /// True if this is shipped with the game. This value is flipped to false to rapidly hide assets that break the build or otherwise break release readiness.
        [SerializeField] private bool includeInDemo = true;     /// True if this is shipped with the game for the demo. This value is flipped to false to rapidly hide assets that break the build or otherwise break release readiness.

        [NonSerialized] public ulong id;
        [NonSerialized] public uint id32;
        [NonSerialized] public ulong modId;

        [DoNotLocalize] public string identifier;
        [DoNotLocalize, HideInInspector] public string modIdentifier = "_base";
        [DoNotLocalize, HideInInspector] public string serializedOriginal;

        public bool shouldIncludeInGame() => includeIngame;
        public bool shouldIncludeInBuild() => includeInBuild;
        public bool shouldIncludeInDemo() => includeInDemo;

        public ulong initId()
        {
            // Always resets to "_base", overwriting any serialized value, so modId below is always
            // the hash of "_base".
            modIdentifier = "_base";
            if (string.IsNullOrEmpty(identifier))
            {
                // An empty identifier would make every such template share the prefix-only hash,
                // so it throws instead.
                throw new System.Exception("Invalid identifier for template " + name + " of type " + GetType().Name);
            }
            // Hashes the runtime type's prefix plus the identifier, matching
            // AssetManager.getAsset<T>(string) when T is that same type.
            id = AssetManager.generateStringHash(GetType(), identifier);
            // The low 32 bits of id; GetHashCode reuses them.
            id32 = unchecked((uint)id);
            modId = GameRoot.generateStringHash64(modIdentifier);
            return id;
        }
        public string getIdentifier()
        {
            return identifier;
        }
        public override int GetHashCode()
        {
            // GetHashCode depends on id32, which is zero until initId has run. Hash a template
            // only after it is registered.
            return unchecked((int)id32);
        }
        public static bool operator ==(FoundryTemplate i1, FoundryTemplate i2)
        {
            // The cast to object makes this a reference comparison, which avoids recursing into
            // this operator and bypasses Unity's destroyed-object equality.
            return i1 == (object)i2;
        }
        public static bool operator !=(FoundryTemplate i1, FoundryTemplate i2)
        {
            return i1 != (object)i2;
        }
        public bool Equals(FoundryTemplate other)
        {
            // Reference equality, so two template instances with the same id are still unequal.
            return this == other;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as FoundryTemplate);
        }
    }
}
