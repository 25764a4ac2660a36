/*
 * Scene object for one resource converter module. It exposes its module, screen-panel,
 * interactable, conveyor, fluid-box, particle and audio managers. During module init it uses the
 * base entity's template to give all of its audio sources the converter's active clip.
 */
using UnityEngine;


public class ResourceConverterModuleGO : BuildableObjectGO, IHasModularEntityModuleManager, IHasScreenPanelManager, IHasInteractableObjectManager, 
		IHasFluidBoxManager, IHasParticleSystemManager, IHasAudioSourceFaderManager, IHasConveyorConnectionManager
{
	public ScreenPanelManager _screenPanelManager;
	public ModularEntityModuleManager _modularEntityModuleManager;
	public InteractableObjectManager _interactableObjectManager;
	public ConveyorConnectionManager _conveyorConnectionManager;
	public FluidBoxManager _fluidBoxManager;
	public ParticleSystemManager _particleSystemManager;
	public AudioSourceFaderManager _audioSourceFaderManager;

	public ScreenPanelManager ScreenPanelManager  => _screenPanelManager;
	public ModularEntityModuleManager ModularEntityModuleManager => _modularEntityModuleManager;
	public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;
	public ConveyorConnectionManager ConveyorConnectionManager => _conveyorConnectionManager;
	public FluidBoxManager FluidBoxManager => _fluidBoxManager;
	public ParticleSystemManager ParticleSystemManager  => _particleSystemManager;
	public AudioSourceFaderManager AudioSourceFaderManager => _audioSourceFaderManager;


	public override void initModularEntityModule(ulong baseEntityId, BuildableObjectTemplate baseEntityBOT)
	{
		base.initModularEntityModule(baseEntityId, baseEntityBOT);

		// The clip comes from the base entity's template, not the module's own, so every module
		// plays the same sound as its base. Unlike the base, no render-mode check is made here,
		// and a null clip leaves the sources unchanged.
		AudioClip clip = baseEntityBOT.resourceConverter_audioClip_active;
		if (clip != null)
		{
			this.AudioSourceFaderManager.setAudioClipForAllAudioSources(clip);
		}
	}
}
