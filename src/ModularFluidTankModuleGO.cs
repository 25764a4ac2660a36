/*
 * Scene object for one module of a modular fluid tank. It exposes its module manager and sets the
 * default visual state machine after the base init, in the same way as the tank base.
 */
using UnityEngine;


public class ModularFluidTankModuleGO : BuildableObjectGO, IHasModularEntityModuleManager
{
	public ModularEntityModuleManager _modularEntityModuleManager;

	public ModularEntityModuleManager ModularEntityModuleManager => _modularEntityModuleManager;

	/// <summary>
	/// Adds nothing to the base handling of the owning base entity's id and template.
	/// </summary>
	public override void initModularEntityModule(ulong baseEntityId, BuildableObjectTemplate baseEntityBOT)
	{
		base.initModularEntityModule(baseEntityId, baseEntityBOT);
	}
	

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

		VisualSMHelpers.SetDefaultSMIState(this);
	}


	public override VisualSM setupVisualSM(GameObject prefab)
    {
		return VisualSMHelpers.CreateDefaultSM(prefab, true);
	}
}
