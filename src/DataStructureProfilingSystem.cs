/*
 * Each late update this builds an array, a list and a dictionary holding numberOfItems entries,
 * then sums their values through seven different traversals, each wrapped in its own profiler
 * marker so their costs can be compared side by side. The containers are rebuilt only when the
 * count changes. The editor panel sets the count and shows the sum, which adds up all seven
 * passes: with 4 items each pass adds 0+1+2+3 = 6, so the sum shows 42.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using RENMETIX;
using C3.Profiling;
using UnityEngine;

public sealed class DataStructureProfilingSystem : SystemManager.System
{
    private class Markers
    {
        public static readonly ProfilerMarker arrayFor = new ProfilerMarker("arrayFor");
        public static readonly ProfilerMarker arrayForEach = new ProfilerMarker("arrayForEach");
        public static readonly ProfilerMarker arraySpan = new ProfilerMarker("arraySpan");
        public static readonly ProfilerMarker arrayFixed = new ProfilerMarker("arrayFixed");

        public static readonly ProfilerMarker list = new ProfilerMarker("list");

        public static readonly ProfilerMarker dict = new ProfilerMarker("dict");
        public static readonly ProfilerMarker dictValues = new ProfilerMarker("dictValues");
    }

    /// <summary>
    /// The three extra ints widen each entry to 16 bytes, so every traversal moves four times the
    /// data it sums; only value is ever read.
    /// </summary>
    private struct DataEntry
    {
        public int value;
        public int unused0;
        public int unused1;
        public int unused2;
    }

    private DataEntry[] array = Array.Empty<DataEntry>();
    private List<DataEntry> list = new();
    /// <summary>
    /// Stays null until the first rebuild, which is safe because the handler returns on a zero
    /// count and the initial empty array makes any nonzero count trigger a rebuild.
    /// </summary>
    private Dictionary<int, DataEntry> dict;

    private int numberOfItems;
    private int sum;

    [EventHandler]
    private void handle(OnLateUpdate _)
    {
        if (numberOfItems == 0)
        {
            return;
        }

        // The array length records the last built size, and all three containers are rebuilt
        // together, so they always hold the same entries with value equal to index or key; a
        // negative count makes the array allocation throw.
        if (numberOfItems != this.array.Length)
        {
            this.array = new DataEntry[numberOfItems];
            this.list = new List<DataEntry>(numberOfItems);
            this.dict = new(this.numberOfItems);

            for (var idx = 0; idx < numberOfItems; ++idx)
            {
                var data = new DataEntry { value = idx };
                this.array[idx] = data;
                this.list.Add(data);
                this.dict[idx] = data;
            }
        }

        // Reset once here, not per pass, so the displayed total is the seven passes combined.
        this.sum = 0;
        using (Markers.arrayFor.Auto())
        {
            for (var idx = 0; idx < this.array.Length; idx++)
            {
                this.sum += this.array[idx].value;
            }
        }

        using (Markers.arrayForEach.Auto())
        {
            foreach (var entry in this.array)
            {
                this.sum += entry.value;
            }
        }

        using (Markers.arraySpan.Auto())
        {
            // The span views the same array memory without copying it, so this pass differs from
            // the first only in indexing through the span.
            var span = (Span<DataEntry>)this.array;

            for (var idx = 0; idx < span.Length; ++idx)
            {
                this.sum += span[idx].value;
            }
        }

        // fixed pins the array so the garbage collector cannot move it while the raw pointer is in
        // use; this needs unsafe code enabled for the assembly.
        using (Markers.arrayFixed.Auto())
        unsafe
        {
            fixed (DataEntry* ptr = this.array)
            {
                for (var idx = 0; idx < this.array.Length; ++idx)
                {
                    this.sum += ptr[idx].value;
                }
            }
        }

        using (Markers.list.Auto())
        {
            foreach (var entry in this.list)
            {
                this.sum += entry.value;
            }
        }

        using (Markers.dict.Auto())
        {
            // Enumerates key/value pairs, while the next pass enumerates only the Values
            // collection, so the two markers compare the two ways of walking the same dictionary.
            foreach (var kvp in this.dict)
            {
                this.sum += kvp.Value.value;
            }
        }

        using (Markers.dictValues.Auto())
        {
            foreach (var entry in this.dict.Values)
            {
                this.sum += entry.value;
            }
        }
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Int("Number of Items:", ref this.numberOfItems);
        gui.Text($"Debug Sum: {this.sum}");
    }
}
