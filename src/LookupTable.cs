/*
 * Assigns small integer keys to 64-bit values in a fixed-size array where 0 marks an empty slot.
 * Keys up to highestReservedKey are never handed out. addFixed places a value at a chosen key,
 * addIfMissing reuses the lowest free key or appends, and getKeyByValue maps back, returning 0 for
 * not found.
 */
using System;
using UnityEngine;

public class LookupTable
{
    public string tableName;
    public ulong[] table;

    /// <summary>
    /// Upper bound of every scan; this class only raises it, never lowers it.
    /// </summary>
    public int highestExistingKey;
    public int highestReservedKey;

    public LookupTable(int arraySize, string tableName, int highestReservedKey)
    {
        this.table = new ulong[arraySize];
        this.tableName = tableName;
        this.highestReservedKey = highestReservedKey;
    }

    public void addFixed(int key, ulong value)
    {
        if (key <= highestReservedKey)
        {
            Debug.LogWarning("[WARNING] (" + tableName + ") LookupTable.addFixed tries to add value " + value + " to key " + key + " - not allowed!");
            return;
        }
        if (table[key] != 0)
            Debug.LogWarning("[WARNING] (" + tableName + ") LookupTable.addFixed overrides key with idx " + key + " and sets value " + value + ".");

        table[key] = value;
        highestExistingKey = Math.Max(highestExistingKey, key);
    }

    public bool addIfMissing(ulong value)
    {
        bool valueFound = false;
        bool foundZeroSpot = false;
        int firstFreePosKey = -1;

        // Example: with reserved key 3, keys used up to 6 and table[5] == 0, a new value goes to
        // key 5 unless it is already at 4, 5 or 6.
        for (int i = highestReservedKey + 1; i <= highestExistingKey; i++)
        {
            if (!foundZeroSpot && table[i] == 0)
            { 
                foundZeroSpot = true;
                firstFreePosKey = i;
            }
            if (table[i] == value)
            {
                valueFound = true;
                break;
            }
        }

        if (!valueFound)
        {
            if (foundZeroSpot)
            {   // reuse unused slot
                table[firstFreePosKey] = value;
            }
            else
            {   // else append
                // With an empty table highestExistingKey is 0, so the first append goes to
                // highestReservedKey + 1.
                int nextNewKey = Math.Max(highestExistingKey + 1, (highestReservedKey + 1));

                if (nextNewKey >= (table.Length - 1))  // last entry is used for escaping
                {
                    Debug.LogError("[WARNING] (" + tableName + ") Cannot have more than " + table.Length + " entries.");
                    return false;
                }

                table[nextNewKey] = value;
                highestExistingKey = nextNewKey;
            }
            return true;
        }
        // False here means the value already existed. A full table also returns false, so callers
        // cannot tell the two cases apart.
        return false;
    }

    public int getKeyByValue(ulong value)
    {
        for (int i = 1; i <= highestExistingKey; i++)
        {
            if (table[i] == value)
                return i;
        }
        return 0;
    }
}
