/*
 * Base for non-native screen panel profiles: either init path records the owning panel and entity
 * and shows the default container. The buildable-object path stores its template, while the train
 * path stores the vehicle template and panel index.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ScreenPanelProfile_Generic : MonoBehaviour, IWorldSpacePanel
{
	protected ScreenPanelBase parentPanel;
	protected ulong relatedEntityId;
	protected BuildableObjectTemplate relatedBOT;
	protected TrainVehicleTemplate relatedTVT;
	protected uint screenPanelIdx;

	public virtual void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
	{
		this.parentPanel = parentPanel;
		this.relatedEntityId = bgo.relatedEntityId;
		this.relatedBOT = bgo.template;

		parentPanel.setContainer(ScreenPanelBase.SP_CONTAINER_DEFAULT);
	}

	/// <summary>
	/// relatedBOT stays unset on this path, as relatedTVT does on the buildable-object path.
	/// </summary>
	public virtual void initForTrainVehicle(TrainVehicleTemplate tvt, TrainVehicleGO vehicleGO, ScreenPanelBase parentPanel, ulong relatedEntityId, uint screenPanelIdx)
	{
		this.parentPanel = parentPanel;
		this.relatedEntityId = relatedEntityId;
		this.relatedTVT = tvt;
		this.screenPanelIdx = screenPanelIdx;

		parentPanel.setContainer(ScreenPanelBase.SP_CONTAINER_DEFAULT);
	}

	/// <summary>
	/// Empty hook for subclasses.
	/// </summary>
	public virtual void updatePanel()
	{

	}
}
