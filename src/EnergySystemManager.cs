/*
 * Binds the FoundryNative library for the energy simulation: UI data for energy grids, pole grids
 * and transformer groups, id lookups and validation, and grid-connection helpers. Results of the
 * connection check come back through a registered native callback, which queues unseen pole grid
 * ids on PowerGridFrame.singleton. A nested lockstep event carries a transformer entity id to the
 * native restart call.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using AOT;
using RENMETIX;
using MessagePack;

public class EnergySystemManager
{
	public delegate void _nativeHelper_checkForConnectedHvgCB (ulong pgId);

	/// <summary>
	/// Called once per transformer by energySystem_iterateTransformers; the IOBool it returns goes
	/// back to native code.
	/// </summary>
	[NoStrip]
	public delegate IOBool _nativeHelper_perIteratedTransformer (ulong entityId, ulong buildableObjectTemplateId, ulong itemTemplateId, IOBool enabled);

	private static EnergySystemManager singleton;

	/// <summary>
	/// Arrays cross without a length, so callers must allocate them large enough for whatever
	/// native code writes; scalar totals come back through the ref parameters.
	/// </summary>
	[DllImport("FoundryNative")]
	public static extern IOBool energySystem_getUIDataForEnergyGrid (ulong energySystemId, ushort[] enabledBuildingsOut, ushort[] disabledBuildingsOut, long[] energyProducerOut, ref long energyProvidedTotalOut, long[] powerDrawOut, ref long maxTotalOutput, ref long totalRequested, ref long satisfaction);
	[DllImport("FoundryNative")]
	public static extern IOBool energySystem_getUIDataForPoleGrid (ulong poleGridId, int[] enabledBuildingsOut, int[] disabledBuildingsOut, long[] stats_powerRequestedOut, long[] stats_energyProvidedOut, ref long energyRequestedPerTick, ref long energyDrawnPerTick, ref long stats_batteryChargePerTick, ref long energySatisfactionLevel, ref long battery_capacity_kj, ref long battery_storedCharge_kj, ref long maxTotalProducerOutputPerTick_current, ref long stats_energyProvidedTotal);
	[DllImport("FoundryNative")]
	public static extern IOBool energySystem_getUIDataForTransformerGroup (ulong poleGridId, ulong energyGridId, int[] enabledTransformerArray, int[] disabledTransformerArray, ref long transformersEnabledCount, ref long transformersDisabledCount, ref long stats_actualThroughput, ref long demandUncapped);
	[DllImport("FoundryNative")]
	public static extern ulong energySystem_getEnergySystemIdByEntityId (ulong entityId);
	[DllImport("FoundryNative")]
	public static extern ulong energySystem_getPoleGridIdByEntityId (ulong entityId);
	[DllImport("FoundryNative")]
	public static extern ulong _pgfHelper_getAnyPoleGridIdForLvg (ulong lvgId);
	[DllImport("FoundryNative")]
	public static extern void _pgfHelper_buildFullGridNetwork_iteratePoleGridTransformerGroups (ulong poleGridId);
	[DllImport("FoundryNative")]
	public static extern void _pgfHelper_checkForConnectedHvg (ulong lvgId);
	[DllImport("FoundryNative")]
	public static extern IOBool _pgfHelper_validateHvgToLvgConnection (ulong lvgId, ulong hvgId);
	[DllImport("FoundryNative")]
	public static extern IOBool energySystem_validateEnergySystemId (ulong energySystemId);
	[DllImport("FoundryNative")]
	public static extern IOBool energySystem_validatePoleGridId (ulong poleGridId);
	[DllImport("FoundryNative")]
	public static extern void dbg_visualizeTransformerGroups ();

	[DllImport("FoundryNative")]
	[NoStrip]
	public static extern IOBool energySystem_iterateTransformers (ulong poleGridId, ulong energyGridId, _nativeHelper_perIteratedTransformer cb_perIteratedTransformer);

	/// <summary>
	/// A delegate handed to native code must stay referenced on the managed side for as long as
	/// native code may invoke it.
	/// </summary>
	[DllImport("FoundryNative")]
	public static extern void energySystem_pfgHelper_checkForConnectedHvgCB (_nativeHelper_checkForConnectedHvgCB cb);

	public static void Init (CubeSavegame savegame)
	{
		singleton = new EnergySystemManager ();
	}

	public static void checkForConnectedHvg (ulong lvgId, List<ulong> _list_iterationList, HashSet<ulong> _hs_checkedPoleGrids)
	{
		// Results come through the registered callback into PowerGridFrame.singleton's list and
		// set, not as a return value.
		_pgfHelper_checkForConnectedHvg (lvgId);
	}

	/// <summary>
	/// The attribute lets ahead-of-time builds call this static method from native code.
	/// </summary>
	[MonoPInvokeCallback (typeof (_nativeHelper_checkForConnectedHvgCB))]
	public static void nativeHelper_checkForConnectedHvgCB (ulong pgId)
	{
		// The set makes each id queue only once however often native code reports it, e.g. reports
		// 5, 7, 5 queue 5 then 7; PowerGridFrame.singleton must exist before native code calls
		// back.
		if (!PowerGridFrame.singleton._hs_checkedPoleGrids.Contains (pgId)) {
			PowerGridFrame.singleton._list_poleGridsToCheck.Add (pgId);
			PowerGridFrame.singleton._hs_checkedPoleGrids.Add (pgId);
		}
	}

	public static void populateSavegame (ref CubeSavegame savegame)
	{
	}

	[MessagePackObject(false)]
	public class RestartShortCircuitedTransformersEvent : GameRoot.LockstepEvent {
		/// <summary>
		/// MessagePack writes this field under integer key 0, so renumbering it changes the
		/// serialized form.
		/// </summary>
		[Key(0)]
		public ulong transformerEntityId;

		[DllImport("FoundryNative")]
		public static extern void energySystem_processRestartShortCircuitedTransformersEvent(ulong transformerEntityId);

		public RestartShortCircuitedTransformersEvent (ulong transformerEntityId) {
			this.transformerEntityId = transformerEntityId;
		}

		public override void processEvent ()
		{
			energySystem_processRestartShortCircuitedTransformersEvent (transformerEntityId);
		}
	}
}
