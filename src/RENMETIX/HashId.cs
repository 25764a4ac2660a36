using System;
using System.Collections.Generic;
using MessagePack;

namespace RENMETIX
{
    /// <summary>
    /// A name reduced to the game's stable 64-bit string hash, cheap to compare
    /// and to use as a key. The names seen so far are kept by hash, so that a savegame can store
    /// them (serializeStrings) and give them back (deserializeStrings). The default HashId (0)
    /// stands for "none".
    /// </summary>
    [MessagePackObject]
    public struct HashId : IEquatable<HashId>
    {
        [Key(0)] public ulong hash;

        private static readonly Dictionary<ulong, string> strings = new Dictionary<ulong, string>();

        public HashId(string name)
        {
            hash = GameRoot.generateStringHash64(name);
            lock (strings)
            {
                strings[hash] = name;
            }
        }

        public static Dictionary<ulong, string> serializeStrings()
        {
            lock (strings)
            {
                return new Dictionary<ulong, string>(strings);
            }
        }

        public static void deserializeStrings(Dictionary<ulong, string> savedStrings)
        {
            lock (strings)
            {
                foreach (KeyValuePair<ulong, string> kv in savedStrings)
                {
                    strings[kv.Key] = kv.Value;
                }
            }
        }

        /// <summary>
        /// False for the default HashId, which stands for "none".
        /// </summary>
        public bool IsValid() => hash != 0;

        public bool Equals(HashId other) => hash == other.hash;

        public override bool Equals(object obj) => obj is HashId other && hash == other.hash;

        public override int GetHashCode() => hash.GetHashCode();

        public static explicit operator HashId(string name) => new HashId(name);

        public static bool operator ==(HashId lhs, HashId rhs) => lhs.hash == rhs.hash;

        public static bool operator !=(HashId lhs, HashId rhs) => lhs.hash != rhs.hash;

        public override string ToString()
        {
            string name;
            lock (strings)
            {
                if (strings.TryGetValue(hash, out name))
                {
                    return name;
                }
            }
            return hash.ToString("X16");
        }
    }
}
