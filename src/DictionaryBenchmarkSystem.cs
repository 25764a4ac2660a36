/*
 * Each update times insert, iterate, lookup and remove on a managed Dictionary, then the same four
 * phases in native code over the same values, each under its own profiler marker. Both sides add
 * to a sum, and a mismatch is logged as an error. The random values are regenerated only when
 * their count changes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RENMETIX;
using C3.Profiling;
using UnityEngine;

public class DictionaryBenchmarkSystem : SystemManager.System
{
    private Dictionary<ulong, ulong> dict;

    private ulong valueCount;
    private ulong[] values;
    private ulong sum;

    private class Markers
    {
        public static readonly ProfilerMarker insertManaged = new("insertManaged");
        public static readonly ProfilerMarker iterateManaged = new("iterateManaged");
        public static readonly ProfilerMarker lookupManaged = new("lookupManaged");
        public static readonly ProfilerMarker removeManaged = new("removeManaged");

        public static readonly ProfilerMarker insertNative = new("insertNative");
        public static readonly ProfilerMarker iterateNative = new("iterateNative");
        public static readonly ProfilerMarker lookupNative = new("lookupNative");
        public static readonly ProfilerMarker removeNative = new("removeNative");
    }


    [DllImport("FoundryNative", EntryPoint = "DictionaryBenchmark_resetBenchmark")]
    private static extern void DictionaryBenchmark_resetBenchmark(ulong newValueCount, ulong[] newValues);

    [DllImport("FoundryNative", EntryPoint = "DictionaryBenchmark_insertNative")]
    private static extern void DictionaryBenchmark_insertNative();

    [DllImport("FoundryNative", EntryPoint = "DictionaryBenchmark_iterateNative")]
    private static extern void DictionaryBenchmark_iterateNative();

    [DllImport("FoundryNative", EntryPoint = "DictionaryBenchmark_lookupNative")]
    private static extern void DictionaryBenchmark_lookupNative();

    [DllImport("FoundryNative", EntryPoint = "DictionaryBenchmark_removeNative")]
    private static extern void DictionaryBenchmark_removeNative();

    [DllImport("FoundryNative", EntryPoint = "DictionaryBenchmark_getSum")]
    private static extern ulong DictionaryBenchmark_getSum();
    
    [EventHandler]
    void handle(OnUpdate evt)
    {
        sum = 0;

        // Values come from Random.Range over [0, int.MaxValue), so duplicates are possible.
        if (values.Length != (int)valueCount)
        {
            values = new ulong[valueCount];
            for (ulong i = 0; i < valueCount; i++)
            {
                values[i] = (ulong)UnityEngine.Random.Range(0, int.MaxValue);
            }
        }

        dict.Clear();

        using (Markers.insertManaged.Auto())
        {
            foreach (ulong value in values)
            {
                dict[value] = value;
            }
        }

        using (Markers.iterateManaged.Auto())
        {
            // Duplicates collapse into one key, so iteration sums distinct values while lookup
            // sums every entry; e.g. values 5, 5, 7 add 12 here and 17 below, giving 29.
            foreach (var kvp in dict)
            {
                sum += kvp.Value;
            }
        }

        using (Markers.lookupManaged.Auto())
        {
            foreach (ulong value in values)
            {
                sum += dict[value];
            }
        }

        using (Markers.removeManaged.Auto())
        {
            foreach (ulong value in values)
            {
                // A repeated value is already gone on its second removal, which just returns
                // false.
                dict.Remove(value);
            }
        }

        // Hands the same count and values to native code before the native phases run.
        DictionaryBenchmark_resetBenchmark(valueCount, values);

        using (Markers.insertNative.Auto())
        {
            DictionaryBenchmark_insertNative();
        }

        using (Markers.iterateNative.Auto())
        {
            DictionaryBenchmark_iterateNative();
        }

        using (Markers.lookupNative.Auto())
        {
            DictionaryBenchmark_lookupNative();
        }

        using (Markers.removeNative.Auto())
        {
            DictionaryBenchmark_removeNative();
        }

        // Native code must have summed in the same way as the managed phases above for the two
        // totals to match.
        var nativeSum = DictionaryBenchmark_getSum();
        if (nativeSum != sum)
        {
            Debug.LogError("Mismatch between Managed and Native dictionary benchmark sums");
        }
    }
}
