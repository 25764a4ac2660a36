/*
 * Collects named hash values between beginHashing and endHashing, folding each one into a running
 * total and recording it with a compact integer id. String ids get numbers in first-seen order,
 * and the mapping persists across hashing rounds, so getStringForId can turn recorded entries back
 * into names.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using MessagePack;
using UnityEngine;

/// <summary>
/// Class for managing desync hash accumulation
/// </summary>
public class DesyncHasher
{
    [MessagePackObject]
    public struct Entry
    {
        [Key(0)]
        public int id;
        [Key(1)]
        public ulong hash;
    }

    /// <summary>
    /// Add a hash
    /// </summary>
    public void addHash(string stringId, ulong hash)
    {
        // Without an entry list from beginHashing, addHash does nothing, not even update the
        // running hash.
        if(this.entries == null)
        {
            return;
        }

        if (!stringIdToId.TryGetValue(stringId, out int id))
        {
            // The next id is the number of names already known, so ids run 0, 1, 2 in order of
            // first appearance.
            id = stringIdToId.Count;
            this.stringIdToId[stringId] = id;
            this.idToStringId[id] = stringId;
        }
        this.entries.Add(new Entry { id = id, hash =  hash });
        this.hash.addToHash(hash);
    }

    public string getStringForId(int id)
    {
        if(!idToStringId.TryGetValue(id, out string str))
        {
            throw new Exception($"Could not find string for id {id}. This usually means one client has added a desync string id that is unknown to the other clients.");
        }

        return str;
    }

    /// <summary>
    /// Start accumulating hashes
    /// </summary>
    public void beginHashing(List<Entry> entries, ulong hash, bool verbose)
    {
        this.hash = hash;
        this.verbose = verbose;
        this.entries = entries;

        // The caller's list is reused and cleared here; later addHash calls append to it.
        this.entries?.Clear();

        this.hash = hash;
    }

    /// <summary>
    /// Finish accumulating hashes and return total
    /// </summary>
    public ulong endHashing()
    {
        return this.hash;
    }

    private ulong hash = 0;
    private bool verbose = false;
    private List<Entry> entries;

    private Dictionary<string, int> stringIdToId = new Dictionary<string, int>();
    private Dictionary<int, string> idToStringId = new Dictionary<int, string>();
}
