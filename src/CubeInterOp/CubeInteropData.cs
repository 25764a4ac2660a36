/*
 * Holds interop data: an object implementing ISupportsObjectPool that owns an unmanaged buffer
 * sized for 256 CubeInventorySlot values, and an 8-byte struct with explicit layout whose isSame
 * compares every field.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using RENMETIX;

namespace CubeInterOp {
    public class CubeInventorySlotData : ISupportsObjectPool {
        public int cubeInventorySlotsBufferSize;
        public IntPtr cubeInventorySlotsBuffer = IntPtr.Zero;
        /// <summary>
        /// The size comes from Unsafe.SizeOf, so it follows the struct's own layout. The buffer is
        /// allocated once per object and kept for the object's lifetime.
        /// </summary>
        public CubeInventorySlotData() {
            /* alloc native buffer */
            cubeInventorySlotsBufferSize = Unsafe.SizeOf<CubeInventorySlot>() * 256;
            cubeInventorySlotsBuffer = Marshal.AllocHGlobal(cubeInventorySlotsBufferSize);
        }

        /// <summary>
        /// The native buffer is released only here, when the garbage collector finalizes the
        /// object.
        /// </summary>
        ~CubeInventorySlotData() {
            /* free native buffer */
            Marshal.FreeHGlobal(cubeInventorySlotsBuffer);
        }

        /// <summary>
        /// Leaves the native buffer and its contents as they are when the object is reused from a
        /// pool.
        /// </summary>
        public void reset() {            
        }
    }

    /// <summary>
    /// Offsets 0 through 7 cover all 8 bytes with no gaps, so every byte of the struct belongs to
    /// exactly one field.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct ItemBufferPollingUpdateData {
        [FieldOffset(0)] public ushort itemTemplateIdx;
        [FieldOffset(2)] public ushort itemCount;
        [FieldOffset(4)] public ushort lockedItemTemplateIdx;
        [FieldOffset(6)] public byte lockedCategory;
        [FieldOffset(7)] public byte flags;

        public bool isSame(ItemBufferPollingUpdateData otherData) {
            if (this.itemTemplateIdx == otherData.itemTemplateIdx &&
                this.itemCount == otherData.itemCount &&
                this.lockedItemTemplateIdx == otherData.lockedItemTemplateIdx &&
                this.lockedCategory == otherData.lockedCategory &&
                this.flags == otherData.flags)
                return true;

            return false;
        }
    }
}
