/*
 * Bridges profiling begin and end events from native code into managed profiler markers. The two
 * register functions hand delegates to the native library, which then calls nativeProfilerBegin
 * and nativeProfilerEnd with an integer marker id and a name. Each id maps to a slot in a static
 * array that grows on demand. The slot's marker is created from the name the first time that id
 * begins, and later calls with the same id reuse it.
 */
using AOT;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;

public class NativeProfiler

{
    private struct UnityMarker
    {
        public RENMETIX.Profiling.ProfilerMarker marker;
        public bool isValid;
    }

    /// <summary>
    /// Indexed directly by the native marker id; default entries have isValid false.
    /// </summary>
    static UnityMarker[] nativeMarkerIdToUnityMarker = new UnityMarker[4];

    unsafe public delegate void _nativeCB_nativeProfilerBegin(int nativeMarkerId, char* name, int nameLength);
    [DllImport("FoundryNative", EntryPoint = "registerNativeCB_nativeProfilerBegin")]
    unsafe static public extern void registerNativeCB_nativeProfilerBegin(_nativeCB_nativeProfilerBegin nativeProfilerBeginCB);

    unsafe public delegate void _nativeCB_nativeProfilerEnd(int nativeMarkerId, char* name, int nameLength);
    [DllImport("FoundryNative", EntryPoint = "registerNativeCB_nativeProfilerEnd")]
    unsafe static public extern void registerNativeCB_nativeProfilerEnd(_nativeCB_nativeProfilerEnd nativeProfilerBeginCB);

    /// <summary>
    /// MonoPInvokeCallback lets ahead-of-time compiled builds expose this static method to native
    /// code as a callback.
    /// </summary>
    [MonoPInvokeCallback(typeof(_nativeCB_nativeProfilerBegin))]
    unsafe public static void nativeProfilerBegin(int nativeMarkerId, char* name, int nameLength)
    {
        if (nativeMarkerId >= nativeMarkerIdToUnityMarker.Length)
        {
            /* We've got a new element with no unity marker associated. Resize
             * and copy the new array over then allocate the needed marker. */
            UnityMarker[] newNativeMarkerIdToUnityMarker = new UnityMarker[nativeMarkerId * 2];
            Array.Copy(nativeMarkerIdToUnityMarker, newNativeMarkerIdToUnityMarker,
                nativeMarkerIdToUnityMarker.Length);
            nativeMarkerIdToUnityMarker = newNativeMarkerIdToUnityMarker;
        }

        UnityMarker unityMarker = nativeMarkerIdToUnityMarker[nativeMarkerId];
        if (!unityMarker.isValid)
        {
            // The name is read only here, so a later Begin with the same id but a different name
            // still uses the first name.
            unityMarker = new UnityMarker
            {
                isValid = true,
                marker = new RENMETIX.Profiling.ProfilerMarker(ConverCharPointerToString(name, nameLength))
            };
            nativeMarkerIdToUnityMarker[nativeMarkerId] = unityMarker;
        }
        unityMarker.marker.Begin();
    }

    [MonoPInvokeCallback(typeof(_nativeCB_nativeProfilerEnd))]
    unsafe public static void nativeProfilerEnd(int nativeMarkerId, char* name, int nameLength)
    {
        if (nativeMarkerId >= nativeMarkerIdToUnityMarker.Length)
        {
            UnityEngine.Debug.LogError("Popped profiling marker '"
                + ConverCharPointerToString(name, nameLength)
                + "' before it's ever been pushed.");
        }

        if (!nativeMarkerIdToUnityMarker[nativeMarkerId].isValid)
        {
            UnityEngine.Debug.LogError("Popped profiling marker '"
                + ConverCharPointerToString(name, nameLength)
                + "' before it's ever been pushed.");
        }

        nativeMarkerIdToUnityMarker[nativeMarkerId].marker.End();
    }

    static unsafe string ConverCharPointerToString(char* charArray, int charArrayLength)
    {
        // Reads the pointer as single bytes and decodes nameLength of them as ASCII, even though
        // the parameter is typed char*.
        return new string((sbyte*)charArray, 0, charArrayLength, Encoding.ASCII);
    }
}
