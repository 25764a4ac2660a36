using System;


/// <summary>
/// One compression and one decompression context are reused across calls and are freed only when
/// the instance is finalized.
/// </summary>
public class ZSTDCompressor
{
	private IntPtr compressCtx;
	private IntPtr decompressCtx;
	public  static readonly byte[] FILE_SIGNATURE = new byte[] { 0x28, 0xB5, 0x2F, 0xFD };

	public ZSTDCompressor()
	{
		compressCtx = ZSTDWrapper.createCCtx();
		decompressCtx = ZSTDWrapper.createDCTx();
	}

	~ZSTDCompressor()
	{
		ZSTDWrapper.freeCCtx(compressCtx);
		ZSTDWrapper.freeDCtx(decompressCtx);
	}

	
	/// <summary>
	/// maximum compressed size in worst case single-pass scenario
	/// when srcSize==0, result is 0 (no error)
	///  when srcSize>ZSTD_MAX_INPUT_SIZE, result an error code testable with ZSTD_isError()
	/// note error can be overriden by user with ZSTD_CCtx_setParameter(ZSTD_c_srcSizeHint)
	/// </summary>
	/// <param name="srcSize"></param>
	/// <returns></returns>
	public static int compressBound(int srcSize)
    {
	    return ZSTDWrapper.compressBound(srcSize);
    }

	/// <summary>
	/// Sizing dst with compressBound(srcSize) covers the worst case.
	/// </summary>
	public int compressCCtx(byte[] dst, int dstCapacity, byte[] src, int srcSize, int compressionLevel = 3)
	{
		return ZSTDWrapper.compressCCtx(compressCtx, dst, dstCapacity, src, srcSize, compressionLevel);
	}

	/// <summary>
	/// dstCapacity must be at least the decompressed size for this single-pass call to succeed.
	/// </summary>
	public int decompressDCtx(byte[] dst, int dstCapacity, byte[] src, int srcSize)
	{
		return ZSTDWrapper.decompressDCtx(decompressCtx, dst, dstCapacity, src, srcSize);
	}


}
