/*
 * Static P/Invoke bindings to Zstandard compression in a native library. The handles from
 * createCCtx and createDCTx are raw native pointers that the garbage collector never frees. Each
 * one must be released once through freeCCtx or freeDCtx after its last use.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public static class ZSTDWrapper
{
    [DllImport("FoundryNative", EntryPoint = "ZSTDWrapper_createCCtx")]
    public static extern System.IntPtr createCCtx();
    [DllImport("FoundryNative", EntryPoint = "ZSTDWrapper_freeCCtx")]
    public static extern void freeCCtx(System.IntPtr cctxPtr);
    /// <summary>
    /// The arrays are passed to native code for the call, so srcSize and dstCapacity must not
    /// exceed src.Length and dst.Length.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "ZSTDWrapper_compressCCtx")]
    unsafe public static extern int compressCCtx(System.IntPtr cctxPtr, byte[] dst, int dstCapacity, byte[] src, int srcSize, int compressionLevel);

    [DllImport("FoundryNative", EntryPoint = "ZSTDWrapper_createDCTx")]
    public static extern System.IntPtr createDCTx();
    [DllImport("FoundryNative", EntryPoint = "ZSTDWrapper_freeDCtx")]
    public static extern void freeDCtx(System.IntPtr cctxPtr);
    [DllImport("FoundryNative", EntryPoint = "ZSTDWrapper_decompressDCtx")]
    unsafe public static extern int decompressDCtx(System.IntPtr dctxPtr, byte[] dst, int dstCapacity, byte[] src, int srcSize);

    /// <summary>
    /// Use the result as dstCapacity and as the dst array length before calling compressCCtx, so
    /// the worst-case output fits.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "ZSTDWrapper_compressBound")]
    unsafe public static extern int compressBound(int srcSize);
}
