using System.IO;
using RENMETIX;
using UnityEngine;

// A dynamic size bit list that allows you to set and query individual bits.
public class NetworkGhostBitList {
  /// <summary>
  /// Bit i lives in byte i/8 at bit i%8, least significant bit first.
  /// </summary>
  private byte[] bytes;
  
  public NetworkGhostBitList(int initialBitCapacity = 8) {
    bytes = new byte[NetworkGhostBitList.BitCountToByteCount(initialBitCapacity)];
  }

  /// <summary>
  /// e.g. 9 bits need 1 + 1 = 2 bytes, and 0 bits need 0 bytes.
  /// </summary>
  public static int BitCountToByteCount(int bitCount) {
    // ceiling(x/8)
    return (bitCount / 8) + (bitCount % 8 > 0 ? 1 : 0); 
  }

  private void BitIdxToByteAndSubByteIdx(int bitIdx, out int byteIdx, out int subByteIdx) {
    byteIdx = bitIdx / 8;
    subByteIdx = bitIdx % 8;
  }
  
  public void Add(bool isSet) {
    int byteIdx, subByteIdx;
    BitIdxToByteAndSubByteIdx(BitCount, out byteIdx, out subByteIdx);

    if (byteIdx >= bytes.Length) {
      var newBytes = new byte[bytes.Length * 2];
      
      // Grow our bytes if there isn't enough room in this byte to hold our next bit.
      System.Array.Copy(bytes, newBytes, bytes.Length);
      bytes = newBytes;
    }

    if (isSet) {
      // Both branches write the bit explicitly because Clear keeps old bytes and only resets
      // BitCount.
      bytes[byteIdx] |= (byte) (1 << subByteIdx);
    } else {
      bytes[byteIdx] &= (byte)~(1 << subByteIdx);
    }
    
    BitCount++;
  }

  /// <summary>
  /// Keep bitIdx below BitCount; bits beyond it hold leftover data.
  /// </summary>
  public bool IsSet(int bitIdx) {
    int byteIdx, subByteIdx;
    BitIdxToByteAndSubByteIdx(bitIdx, out byteIdx, out subByteIdx);

    return (bytes[byteIdx] &  (1 << subByteIdx)) != 0;
  }

  /// <summary>
  /// The byte array and its contents are kept for reuse.
  /// </summary>
  public void Clear() {
    BitCount = 0;
  }
  
  public int BitCount { get; private set; }

  /// <summary>
  /// Writes only the bytes covering BitCount, e.g. 10 bits write 2 bytes.
  /// </summary>
  public void SerializeBits(System.IO.BinaryWriter writer) {
    var byteCount = BitCountToByteCount(BitCount);
    writer.Write(bytes, 0, byteCount);
  }

  /// <summary>
  /// The stream carries no length, so the caller must pass the same bit count the sender wrote.
  /// </summary>
  public void DeserializeBits(BinaryReader reader, int bitCount) {
    var bytesToRead = BitCountToByteCount(bitCount);
    if (bytes.Length < bytesToRead) {
      bytes = new byte[bytesToRead];
    }
    reader.Read(bytes, 0, bytesToRead);
    BitCount = bitCount;
  }
}

public static class NetworkGhostBitListTests {

  [UnitTest]
  static void test() {
    var list = new NetworkGhostBitList(8);

    // add a test pattern large enough to trigger a resize
    for (int i = 0; i < 1000; ++i) {
      list.Add(i % 3 == 0);
    }
    
    // check the test pattern again
    for (int i = 0; i < 1000; ++i) {
      Dbg.ReleaseAssert(list.IsSet(i) == (i % 3 == 0));
    }
    
    // check size
    Dbg.ReleaseAssert(list.BitCount == 1000);
  }
}
