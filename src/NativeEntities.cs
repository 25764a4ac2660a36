/*
 * A native lookup of an entity's template id from its pointer, plus a static flag for lockstep
 * updates.
 */
using System.Runtime.InteropServices;

public static class NativeEntities
{
    [DllImport("FoundryNative", EntryPoint = "NativeEntities_getEntityTemplateId")]
    public static extern ulong getTemplateId(global::System.IntPtr entityPtr);

    public static bool isInsideLockstepUpdate;
}
