using System.Collections.Generic;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

/// <summary>
/// Non-generic base so one group can hold channels with different key frame types.
/// </summary>
public abstract class NetworkGhostChannel {
  private bool isPlayingBack;

  private bool IsPlayingBack { set { isPlayingBack = value; } }
  
  public NetworkGhostChannel(bool isPlayingBack) {
    IsPlayingBack = isPlayingBack;
  }

  public abstract bool GhostToLocalData();
  public abstract void LocalDataToKeyFrame();
  public abstract void LocalDataToSerializer(NetworkGhostKeyFrameSerializer serializer);
  public abstract void DeserializerToLocalData(NetworkGhostKeyFrameDeserializer deserializer);
  public abstract void DuplicateLastKeyFrame();
  public abstract void RemoveKeyFrame(int frameIdx);
  public abstract void Playback(float frameLerp);
}

/// <summary>
/// T is copied as raw SizeOf&lt;T&gt; bytes, so sender and receiver need the same struct layout.
/// </summary>
public abstract class NetworkGhostChannel<T> : NetworkGhostChannel where T : struct {
  private byte[] buffer;

  private T localData;
  
  // Only the playback channels have key frames.
  private List<T> keyFrames;

  public NetworkGhostChannel(bool isPlayingBack) : base(isPlayingBack) {
    // Every serialized key frame of this channel is exactly this many bytes, with no length
    // prefix.
    buffer = new byte[UnsafeUtility.SizeOf<T>()];
    if (isPlayingBack) {
      // Recording channels leave keyFrames null; only playback channels may call the key frame
      // methods.
      keyFrames = new List<T>();
    }

    comparer = System.Collections.Generic.EqualityComparer<T>.Default;
  }
  
  // Called by recording channels.
  // Records the ghost object state into its local data container.
  // Returns true if the data changed, fals otherwise.
  // Should be called before each send tick.
  public override bool GhostToLocalData() {
    var ghostData = Record();
    // The first call compares against default(T), so an unchanged default state reports no change;
    // the recording group forces that first frame dirty.
    if (comparer.Equals(localData, ghostData)) {
      return false;
    }
    localData = ghostData;
    return true;
  }

  // Called by playback channels.
  // Adds the local data container a new key frame.
  // This is called once we've received all the data for this ghost channel in this network tick.
  public override void LocalDataToKeyFrame() {
    keyFrames.Add(localData);
  }
  
  // Called by recording channels.
  // Converts its local data container to serialized bytes and pushes them onto the serializer writer.
  public override unsafe void LocalDataToSerializer(NetworkGhostKeyFrameSerializer serializer) {
    // fixed pins the array so the pointer stays valid while localData is copied into it.
    fixed (void* ptr = buffer) {
      UnsafeUtility.WriteArrayElement(ptr, 0, localData);
    }
    // Written with no length prefix; the reader relies on buffer.Length instead.
    serializer.Writer.Write(buffer);
  }

  // Called by playback channels.
  // Converts serialized bytes from the deserializer reader to local data.
  public override unsafe void DeserializerToLocalData(NetworkGhostKeyFrameDeserializer deserializer) {
    // Reads exactly the SizeOf<T> bytes the sender wrote, keeping the stream aligned for the next
    // channel.
    deserializer.Reader.BaseStream.Read(buffer, 0, buffer.Length);
    fixed (void* ptr = buffer) {
      localData = UnsafeUtility.ReadArrayElement<T>(ptr, 0);
    }
  }

  // Efficiency.
  // Called by playback channels.
  // Allows a key frame to be duplicated, saving the cost of serialized data transfer for that frame.
  public override void DuplicateLastKeyFrame() {
    // Needs at least one key frame, so a channel's first received frame must be dirty.
    keyFrames.Add(keyFrames[keyFrames.Count - 1]);
  }

  // Only called by playback channels.
  // Removes a key frame once playback has moved past it.
  public override void RemoveKeyFrame(int frameIdx) {
    keyFrames.RemoveAt(frameIdx);
  }

  // Only called by playback channels.
  // Performs playback using the first and second frame in the queue.
  public override void Playback(float frameLerp) {
    // Needs two key frames; the group's timestamp list stays the same length as this list and is
    // checked for two.
    Playback(keyFrames[0], keyFrames[1], frameLerp);
  }

  // Called by recording channels.
  // This is run by the recording channels to gather the data each tick.
  protected abstract T Record();
  
  // Called by playback channels.
  // This is run by the playback channels to apply key frame differences to the ghost.
  protected abstract void Playback(T f0, T f1, float frameLerp);

  // for equality comparison
  private System.Collections.Generic.EqualityComparer<T> comparer;
}
