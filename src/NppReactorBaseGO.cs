/*
 * Scene object for a reactor base. It polls its native entity each update into a state struct and
 * a fluid-box array. The array is resized during init so that its length matches the entry count
 * that the native query is told it may fill.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class NppReactorBaseGO : BuildableObjectGO, IHasModularEntityBaseManager, IHasNativePollingUpdate
{
	public ModularEntityBaseManager _modularEntityBaseManager;
	public ModularEntityBaseManager ModularEntityBaseManager => _modularEntityBaseManager;

	/// <summary>
	/// This 8-entry default is replaced in init by an array sized from the template.
	/// </summary>
	protected CubeInterOp.IOFluidBoxPollingData[] iofbData = new CubeInterOp.IOFluidBoxPollingData[8];

	private NppReactorPollingUpdateData queryData;

	[DllImport("FoundryNative", EntryPoint = "nppReactorEntity_queryPollingData")]
	public static extern IOBool nppReactorEntity_queryPollingData(ulong entityId, ref NppReactorPollingUpdateData data, CubeInterOp.IOFluidBoxPollingData[] iofbData, uint iofbDataArraySize);



	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
		// With 3 input elemental templates, num is 5 and the array holds 6 entries.
		int num = (buildableObjectTemplate.nppReactor_input_elemental_templates.Length + 1) + 1;
        iofbData = new CubeInterOp.IOFluidBoxPollingData[(num + 1)];
	}

	public void nativePollingUpdate()
	{
		// The array length is passed along with the array, so the native side knows how many
		// fluid-box entries it may write.
		nppReactorEntity_queryPollingData(relatedEntityId, ref queryData, iofbData, (uint)iofbData.Length);
	}
}
