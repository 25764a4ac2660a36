/*
 * Scene object for one radio tower module. It exposes its module manager and leaves module setup
 * to the base class.
 */
using UnityEngine;


public class RadioTowerModuleGO : BuildableObjectGO, IHasModularEntityModuleManager
{
	public ModularEntityModuleManager _modularEntityModuleManager;
	public ModularEntityModuleManager ModularEntityModuleManager => _modularEntityModuleManager;

	public override void initModularEntityModule(ulong baseEntityId, BuildableObjectTemplate baseEntityBOT)
	{
		base.initModularEntityModule(baseEntityId, baseEntityBOT);
	}
}
