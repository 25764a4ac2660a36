/*
 * Mirrors the player's crafting queue from native code into UI entries. refreshVisualsFromNative
 * has the native library fill a fixed-layout polling struct for a character and shows one entry
 * per populated slot, hiding the rest. It also toggles the overflow and inventory-full indicators.
 * The explicit-layout structs must match the native side byte for byte.
 */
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
  /// <summary>
  /// Starts empty; the assigned entries are reused each refresh and toggled on and off, never
  /// created here.
  /// </summary>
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
  /// Shows one entry per queued action that native code reports for the character; the progress
  /// belongs to the first entry and its sub-craft.
  /// </summary>
  public unsafe void refreshVisualsFromNative(ulong characterHash)
  {
    // A failed native call is treated as an empty queue, so every entry is hidden. The indicator
    // flags still come from whatever the struct holds.
    if (NativeCraftingQueue.nativeCraftingQueue_populatePollingData(characterHash, ref this.pollingData) == IOBool.iofalse)
      this.pollingData.amountEntriesPopulated = 0U;
    for (int index = 0; index < this.entries.Length; ++index)
    {
      bool isShown = (long) index < (long) this.pollingData.amountEntriesPopulated;
      this.entries[index].gameObject.SetActive(isShown);
      // Only the first entry gets the overall progress as its own progress. Every shown entry
      // receives the same sub-entry recipe, amount and progress.
      if (isShown)
        this.entries[index].setData(index, this.pollingData.entries_actionId[index], this.pollingData.entries_recipeId[index], this.pollingData.entries_amount[index], index == 0 ? this.pollingData.progress : 0.0f, this.pollingData.subEntry_recipeId, this.pollingData.subEntry_amount, this.pollingData.progress);
    }
    // The byte flags count as true for any nonzero value.
    this.indicator_tooMuchToShow.SetActive(this.pollingData.showIconForAdditionalActions > (byte) 0);
    this.indicator_inventoryFull.SetActive(this.pollingData.showIconForInventoryFull > (byte) 0);
  }

  [Serializable]
  [StructLayout(LayoutKind.Explicit, Size = 16)]
  [MessagePackObject(false)]
  public struct NativeCraftingLagCompData
  {
    /// <summary>
    /// 16 bytes made of two consecutive 8-byte values, also serializable with MessagePack keys 0
    /// and 1.
    /// </summary>
    [FieldOffset(0)]
    [Key(0)]
    public ulong amountProcessed;
    [FieldOffset(8)]
    [Key(1)]
    public ulong data01;
  }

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
