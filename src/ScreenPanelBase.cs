/*
 * Holds a world-space screen panel with four state containers, of which setContainer keeps at most
 * one active. init spawns a profile prefab inside the default container and hands the panel to
 * that profile, which then chooses the visible container. Train vehicles go through
 * initForTrainVehicle, which expects a generic profile.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// ScreenPanelBase class used by all screen panel types. Parent container class for multiple variable state child containers.
/// </summary>
public class ScreenPanelBase : PanelBase
{
	public GameObject container_noPower;
	public GameObject container_noGrid;
	public GameObject container_missingFoundation;
	public GameObject container_default;

	/// <summary>
	/// Starts at -1, which matches no container ID, so the first setContainer call always applies.
	/// </summary>
	protected int currentlyVisibleContainerID = -1;

	public ulong customData01;

	public bool isImmobile = true;

	public bool useCustomScreenPanelIndicatorPosition;
	public Vector3 vec_customScreenPanelIndicatorPos = Vector3.zero;
	protected ulong relatedEntityId;

	/// <summary>
	/// IDs accepted by setContainer; each selects one of the four containers.
	/// </summary>
	public const int SP_CONTAINER_DEFAULT = 0;
	public const int SP_CONTAINER_MISSING_FOUNDATION = 1;
	public const int SP_NO_POWER = 2;
	public const int SP_NO_GRID = 3;

	[HideInInspector]
	public ScreenPanelProfile_Native spp_native;
	[HideInInspector]
	public ScreenPanelProfile_Generic spp_generic;

	/// <summary>
	/// A native profile is tried first, then a generic one; a prefab with neither stays
	/// instantiated but is not initialised.
	/// </summary>
	public virtual void init(GameObject prefabProfile, BuildableObjectGO bgo)
    {
		canvas.worldCamera = GameRoot.getMainCamera();
		relatedEntityId = bgo.relatedEntityId;

		GameObject profileGO = GameObject.Instantiate(prefabProfile, container_default.transform, false);
		spp_native = profileGO.GetComponent<ScreenPanelProfile_Native>();
		if(spp_native != null)
        {
			spp_native.init(bgo, this);
        } else
        {
			spp_generic = profileGO.GetComponent<ScreenPanelProfile_Generic>();
            if (spp_generic != null)
            {
				spp_generic.init(bgo, this);
			}
		}
    }

	/// <summary>
	/// Unlike init, this does not look for a native profile.
	/// </summary>
	public virtual void initForTrainVehicle(GameObject prefabProfile, TrainVehicleGO vehicleGO, ulong relatedEntityId, TrainVehicleTemplate tvt, uint screenPanelIdx)
	{
		canvas.worldCamera = GameRoot.getMainCamera();
		this.relatedEntityId = relatedEntityId;

		GameObject profileGO = GameObject.Instantiate(prefabProfile, container_default.transform, false);
		spp_generic = profileGO.GetComponent<ScreenPanelProfile_Generic>();
		
		spp_generic.initForTrainVehicle(tvt, vehicleGO, this, relatedEntityId, screenPanelIdx);
	}

	/// <summary>
	/// Repeated calls with the current ID return at once. An unknown ID logs an error and leaves
	/// all four containers hidden, yet is still recorded as current.
	/// </summary>
	public void setContainer(int containerID)
    {
        if (containerID == currentlyVisibleContainerID)
        {
            return;
        }

        container_default.SetActive(false);
        container_missingFoundation.SetActive(false);
        container_noPower.SetActive(false);
        container_noGrid.SetActive(false);

		if(containerID == SP_CONTAINER_DEFAULT)
        {
			container_default.SetActive(true);
		} else if (containerID == SP_CONTAINER_MISSING_FOUNDATION)
        {
			container_missingFoundation.SetActive(true);
		} else if (containerID == SP_NO_POWER)
        {
			container_noPower.SetActive(true);
		} else if (containerID == SP_NO_GRID)
		{
			container_noGrid.SetActive(true);
		} else
        {
			Debug.LogError("MISSING IMPLEMENTATION");
        }

		currentlyVisibleContainerID = containerID;
    }

	public bool _useCustomScreenPanelIndicatorPosition()
    {
		return useCustomScreenPanelIndicatorPosition;
    }
}
