/*
 * Stores class references at array indices, either at a fixed index or in the lowest empty slot.
 * highestUsedKey limits the duplicate scan.
 */
using System;
using UnityEngine;

public class RunningIdxTable<T> where T : class
{
    public string tableName;
    public T[] table_data;
    public int highestUsedKey = -1;

    public RunningIdxTable(int arraySize, string tableName)
    {
        this.tableName = tableName;
        table_data = new T[arraySize];
    }

    public void addFixed(int arrayIdx, T value)
    {
        if (arrayIdx >= table_data.Length)
        {
            Debug.LogError("RunningIdxTable.addFixed (" + tableName + "): arrayIdx " + arrayIdx + " is too high, max: " + table_data.Length +"!");
            return;
        }

        // An occupied slot is never overwritten; the call logs an error and keeps the existing
        // value.
        if (table_data[arrayIdx] != null)
        {
            Debug.LogError("RunningIdxTable.addFixed (" + tableName + "): arrayIdx " + arrayIdx + " is already in use!");
            return;
        }

        table_data[arrayIdx] = value;
        highestUsedKey = Math.Max(highestUsedKey, arrayIdx);
    }

    public bool addIfMissing(T value, out int assignedArrayIdx)
    {
        assignedArrayIdx = -1;

        for (int i = 0; i <= highestUsedKey; i++)
        {
            // On a class-constrained generic, == compares references, so an equal but distinct
            // object counts as new.
            if (table_data[i] == value)
                return false; // value is added already
        }

        // Searches from 0, so a gap below highestUsedKey is filled before any higher slot.
        for (int i = 0; i < table_data.Length; i++)
        {
            if (table_data[i] == null)
            {
                // found an empty spot
                table_data[i] = value;
                assignedArrayIdx = i;
                highestUsedKey = Math.Max(highestUsedKey, i);
                return true;
            }
        }
        Debug.LogError("RunningIdxTable.addIfMissing(" + tableName + "): no empty slot available.");
        return false;
    }

    public T getDataByRunningIdx(int arrayIdx)
    {
        // Unused slots return null.
        return table_data[arrayIdx];
    }
}
