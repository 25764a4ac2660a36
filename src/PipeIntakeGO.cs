/*
 * A pipe intake object that, on each native polling update, asks the native library to write its
 * polling data into a reused struct. When the query returns anything other than iofalse, it runs
 * machineUpdates.
 */
using UnityEngine;
using MessagePack;
using System.Runtime.InteropServices;
using UnityEngine.UI;
using System.Security.Cryptography;

public class PipeIntakeGO : BuildableObjectGO, IHasFluidBoxManager, IHasNativePollingUpdate
{
    public FluidBoxManager _fluidBoxManager;
    public FluidBoxManager FluidBoxManager { get { return _fluidBoxManager; } }

    #region POLLING_UPDATE

    [DllImport("FoundryNative")]
    public static extern IOBool pipeIntakeEntity_queryPollingData(ulong entityId, ref PipeIntakePollingUpdateData data);

    /// <summary>
    /// This struct persists between polls and is filled in place through the ref parameter.
    /// </summary>
    PipeIntakePollingUpdateData queryData;

    public void nativePollingUpdate()
    {
        if (pipeIntakeEntity_queryPollingData(relatedEntityId, ref queryData) == IOBool.iofalse) return;

        machineUpdates();
    }

    void machineUpdates()
    {

    }
    #endregion
}
