/*
 * Handles the upper body of a train vehicle and the world-space screen panels on it. init gives
 * each panel its matching sp_profiles entry along with the vehicle, its id, template and panel
 * index. It then registers whichever native or generic panel renderer exists with
 * WorldSpacePanelUpdateSystem. destroy notifies the inertia anchor and unregisters those same
 * renderers, so it must run before the object is destroyed.
 */
using UnityEngine;

public class TrainTopGO : MonoBehaviour, IHasInteractableObjectManager
{
	public ScreenPanel[] screenPanels = new ScreenPanel[0];
	public GameObject[] sp_profiles = new GameObject[0];

	public InertiaAnchor inertiaAnchor;
	public InteractableObjectManager _interactableObjectManager;
	public TrainVehicleGO parentTrainVehicle;

	/// <summary>
	/// Exposes the inspector-assigned manager through the interface.
	/// </summary>
	public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;

	public void init(TrainVehicleGO parentTrainVehicle) {

		this.parentTrainVehicle = parentTrainVehicle;

		var worldSpaceUpdateSystem = GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>();
		// sp_profiles is indexed in step with screenPanels, so it needs at least as many entries.
		for ( uint i = 0; i < screenPanels.Length; i++ ) {

			var screenPanel = screenPanels[i];
			screenPanel.initForTrainVehicle(sp_profiles[i], parentTrainVehicle, parentTrainVehicle.id, parentTrainVehicle.vehicleTemplate, i);

			if (screenPanel.spp_native != null)
			{
				worldSpaceUpdateSystem.RegisterPanel(screenPanel.spp_native, screenPanel.canvas, screenPanel.maskObject, screenPanel.maskImage, screenPanel.isImmobile);
			}

			if (screenPanel.spp_generic != null)
			{
				worldSpaceUpdateSystem.RegisterPanel(screenPanel.spp_generic, screenPanel.canvas, screenPanel.maskObject, screenPanel.maskImage, screenPanel.isImmobile);
			}
		}
	}

	public void destroy() {

		if (inertiaAnchor != null)
		{
			inertiaAnchor.onParentDestroyCallback();
		}

		var worldSpaceUpdateSystem = GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>();
		foreach (var screenPanel in screenPanels) {

			if (screenPanel.spp_native != null)
			{
				worldSpaceUpdateSystem.UnregisterPanel(screenPanel.spp_native);
			}

			if (screenPanel.spp_generic != null)
			{
				worldSpaceUpdateSystem.UnregisterPanel(screenPanel.spp_generic);
			}
		}
	}
}
