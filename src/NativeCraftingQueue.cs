using MessagePack;
using Rewired;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

#nullable disable
public class NativeCraftingQueue : MonoBehaviour
{
  public GameObject indicator_tooMuchToShow;
  public GameObject indicator_inventoryFull;
  private NativeCraftingQueue.NativeCraftingQueueData pollingData;
  public NativeCraftingQueueEntry[] entries = new NativeCraftingQueueEntry[0];

  [DllImport("FoundryNative")]
  public static extern IOBool nativeCraftingQueue_populatePollingData(
    ulong characterId,
    ref NativeCraftingQueue.NativeCraftingQueueData data);

  private void Awake()
  {
    this.indicator_tooMuchToShow.gameObject.SetActive(false);
    this.indicator_inventoryFull.gameObject.SetActive(false);
  }

  /// <summary>
  /// Explicit 16-byte layout for the native side: two ulongs at offsets 0 and 8.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Explicit, Size = 16)]
  [MessagePackObject(false)]
  public struct NativeCraftingLagCompData
  {
    [FieldOffset(0)]
    [Key(0)]
    public ulong amountProcessed;
    [FieldOffset(8)]
    [Key(1)]
    public ulong data01;
  }

  /// <summary>
  /// Byte layout filled by native code, which must match exactly: three 6-slot arrays (48 + 48 + 24
  /// bytes), then the sub-entry, count, progress and two flag bytes, 144 bytes in total.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Explicit, Size = 144)]
  public struct NativeCraftingQueueData
  {
    [FieldOffset(0)]
    public unsafe fixed ulong entries_actionId[6];
    [FieldOffset(48 /*0x30*/)]
    public unsafe fixed ulong entries_recipeId[6];
    [FieldOffset(96 /*0x60*/)]
    public unsafe fixed uint entries_amount[6];
    [FieldOffset(120)]
    public ulong subEntry_recipeId;
    [FieldOffset(128 /*0x80*/)]
    public uint subEntry_amount;
    /// <summary>
    /// Number of valid slots in the 6-entry arrays.
    /// </summary>
    [FieldOffset(132)]
    public uint amountEntriesPopulated;
    [FieldOffset(136)]
    public float progress;
    [FieldOffset(140)]
    public byte showIconForAdditionalActions;
    [FieldOffset(141)]
    public byte showIconForInventoryFull;
  }
}
