/*
 * Scene object for one reactor module. It exposes its module, screen-panel and fluid-box managers
 * and defers module setup to the base class.
 */
using UnityEngine;


public class NppReactorModuleGO : BuildableObjectGO, IHasModularEntityModuleManager, IHasScreenPanelManager, IHasFluidBoxManager
{
	public ScreenPanelManager _screenPanelManager;
	public ModularEntityModuleManager _modularEntityModuleManager;
	public FluidBoxManager _fluidBoxManager;

	public ScreenPanelManager ScreenPanelManager  => _screenPanelManager;
	public ModularEntityModuleManager ModularEntityModuleManager => _modularEntityModuleManager;
	public FluidBoxManager FluidBoxManager => _fluidBoxManager;

	/// <summary>
	/// Forwards the base entity's id and template with no added work.
	/// </summary>
	public override void initModularEntityModule(ulong baseEntityId, BuildableObjectTemplate baseEntityBOT)
	{
		base.initModularEntityModule(baseEntityId, baseEntityBOT);
	}
}
