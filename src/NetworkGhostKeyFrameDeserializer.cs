using System;
using System.IO;
using RENMETIX;

public class NetworkGhostKeyFrameDeserializer {
  private MemoryStream stream;
  
  public NetworkGhostKeyFrameDeserializer() {
    stream = new MemoryStream();
    Reader = new BinaryReader(stream);
    DirtyChannelBitMask = new NetworkGhostBitList();

    channelIdx = 0;
  }

  /// <summary>
  /// totalChannelCount must equal the sender's count, or the mask and the payload misalign.
  /// </summary>
  public void Deserialize(Span<byte> bytes, int totalChannelCount) {
    channelIdx = 0;
    
    // setup a stream for virtual byte stream processing on top of our backing array
    stream.Position = 0;
    // Truncates the previous message so none of its bytes remain.
    stream.SetLength(0);
    stream.Write(bytes);
    stream.Position = 0;

    // read the dirty channel bit mask
    DirtyChannelBitMask.Clear();
    DirtyChannelBitMask.DeserializeBits(Reader, totalChannelCount);
  }

  /// <summary>
  /// Called once per channel, in registration order across all groups of the client.
  /// </summary>
  public bool GetNextChannelDirtyBit() {
    return DirtyChannelBitMask.IsSet(channelIdx++);
  }

  public BinaryReader Reader { get; private set; }
  public NetworkGhostBitList DirtyChannelBitMask { get; private set; }

  private int channelIdx;
}
