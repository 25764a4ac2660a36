using System.IO;
using RENMETIX;
using Unity.Collections.LowLevel.Unsafe;

public class NetworkGhostKeyFrameSerializer {
  private MemoryStream memoryStream;
  int totalChannelCount;
  
  public NetworkGhostKeyFrameSerializer() {
    memoryStream = new MemoryStream();
    Writer = new BinaryWriter(memoryStream);
    DirtyChannelBitMask = new NetworkGhostBitList();
  }

  public void BeginSerializing(int totalChannelCount) {
    // Reserve space for the ghost bit mask.
    int byteCount = NetworkGhostBitList.BitCountToByteCount(totalChannelCount);
    // The payload starts after the mask bytes, e.g. 10 channels reserve 2 bytes; the mask itself
    // is written in EndSerializing.
    memoryStream.Position = byteCount;
    // Truncates the previous message.
    memoryStream.SetLength(byteCount);

    // Clear the bit mask.
    DirtyChannelBitMask.Clear();
    
    this.totalChannelCount = totalChannelCount;
  }

  public RPCSpan<byte> EndSerializing() {
    // Place the ghost bitlist at the beginning of the byte array.
    memoryStream.Position = 0;
    // The mask must fill exactly the reserved bytes, so exactly totalChannelCount bits must have
    // been added.
    DirtyChannelBitMask.SerializeBits(Writer);
    
    // Move the stream to the end of the array
    memoryStream.Position = memoryStream.Length;

    // GetBuffer exposes the stream's own array; the next BeginSerializing overwrites it.
    return new RPCSpan<byte>(memoryStream.GetBuffer(), 0, (int) memoryStream.Length);
  }

  public NetworkGhostBitList DirtyChannelBitMask { get; private set; }

  public BinaryWriter Writer { get; private set; }
}
