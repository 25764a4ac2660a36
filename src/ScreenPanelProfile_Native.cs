/*
 * Base for native world-space panels of buildable objects, with an on/off state widget and toggle
 * button plus a power-grid widget. refreshGenericScreenPanelData takes one polled
 * GenericPollingUpdateData, first picks the parent panel's container from foundation, grid and
 * power checks, and redraws the widgets only when the default container is shown. Byte caches
 * limit redraws to changed values, and a strained grid registers the grid header image with a
 * shared animation system until the state changes or the panel is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;

/// <summary>
/// All native UI panels use this as the base class.
/// </summary>
public abstract class ScreenPanelProfile_Native : MonoBehaviour, IWorldSpacePanel
{
	public GameObject controlPanelHeader;
	public GameObject controlPanelSeparator;
	public GameObject widget_state;
	public GameObject widget_grid;

	public Image uiImage_widgetHeader_state;
	public Image uiImage_widgetHeader_grid;

	public UIText uiText_widgetHeader_state;
	public UIText uiText_widgetHeader_grid;

	public UIText uiTextButton_stateToggle;
	public ScreenPanel_TextButton uiButton_stateToggle;

	/// <summary>
	/// When true, init skips the template's widget configuration and just shows the default
	/// container.
	/// </summary>
	public bool isSecondaryPanel;

	protected bool spp_showToggleButton = true;
	protected bool spp_showPowerButton = true;

	protected ScreenPanelBase parentPanel;
	protected ulong relatedEntityId;
	/// <summary>
	/// init sets it equal to relatedEntityId; setRelatedBaseEntityId can later point it and
	/// relatedBaseBOT at another entity.
	/// </summary>
	protected ulong relatedBaseEntityId;
	protected BuildableObjectTemplate relatedBOT;
	protected BuildableObjectTemplate relatedBaseBOT;

	public void setRelatedBaseEntityId(ulong entityId, BuildableObjectTemplate template)
	{
		relatedBaseEntityId = entityId;
		relatedBaseBOT = template;
	}

	protected SP_StrutManager strutManagerPanel;

	/// <summary>
	/// The caches start at 255, which the 0/1 flag bytes never equal, so the first refresh always
	/// redraws the state widget.
	/// </summary>
	private byte _cache_isEnabled = 255;
	private byte _cache_isEnabledIsControlledByDataSystem = 255;
	private byte _cache_gridState = 255;
	private byte _cache_forceDisableToggleButton = 255;

	/// <summary>
	/// Keeps registration with the animation system to one register and one unregister per strained
	/// period.
	/// </summary>
	private bool isPlayingStrainedPowerAnimation = false;
	private bool forceDisableToggleButton = false;

	protected bool spp_disablePowerCheck = false;
	protected bool spp_disableGridCheck = false;

	public virtual void updatePanel()
	{

	}

	public virtual void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
	{
		this.parentPanel = parentPanel;
		this.relatedEntityId = bgo.relatedEntityId;
		this.relatedBaseEntityId = bgo.relatedEntityId;
		this.relatedBOT = bgo.template;
		this.relatedBaseBOT = bgo.template;

		if(isSecondaryPanel == false)
        {
			setConfigurationData(relatedBOT.spp_showToggleButton, relatedBOT.spp_showPowerButton, relatedBOT.spp_disablePowerCheck, relatedBOT.spp_disableGridCheck);
        } else
        {
			parentPanel.setContainer(ScreenPanelBase.SP_CONTAINER_DEFAULT);
        }
	}

	/// <summary>
	/// Header and separator are hidden when both widgets are off, and nothing here shows them
	/// again.
	/// </summary>
	protected void setConfigurationData(bool spp_showToggleButton, bool spp_showPowerButton, bool spp_disablePowerCheck, bool spp_disableGridCheck)
	{
		this.spp_showToggleButton = spp_showToggleButton;
		this.spp_showPowerButton = spp_showPowerButton;
		this.spp_disablePowerCheck = spp_disablePowerCheck;
		this.spp_disableGridCheck = spp_disableGridCheck;

		widget_state.SetActive(spp_showToggleButton);
		widget_grid.SetActive(spp_showPowerButton);
		if(spp_showToggleButton == false && spp_showPowerButton == false)
        {
			controlPanelHeader.gameObject.SetActive(false);
			controlPanelSeparator.gameObject.SetActive(false);
		}
	}

	private void startStrainedPowerAnimation()
	{
		if (isPlayingStrainedPowerAnimation == false)
		{
			GameRoot.World?.Systems.Get<StrainedPowerWidgetAnimationSystem>().registerWidget(uiImage_widgetHeader_grid);
			isPlayingStrainedPowerAnimation = true;
		}
	}

	private void stopStrainedPowerAnimation()
	{
		if (isPlayingStrainedPowerAnimation == true)
		{
			GameRoot.World?.Systems.Get<StrainedPowerWidgetAnimationSystem>().unregisterWidget(uiImage_widgetHeader_grid);
			isPlayingStrainedPowerAnimation = false;
		}
	}

	/// <summary>
	/// Unregisters the grid header image so the animation system stops driving it while the panel
	/// is disabled.
	/// </summary>
	private void OnDisable()
	{
		stopStrainedPowerAnimation();
	}

	/// <summary>
	/// Selects whether grid and power checks read the low-voltage fields or the high-voltage ones.
	/// </summary>
	public enum SPP_GridCheckType
    {
		LowVoltage,
		HighVoltage
    }

	/// <summary>
	/// When the parent is showing a problem container, the method returns before touching either
	/// widget.
	/// </summary>
	protected virtual void refreshGenericScreenPanelData(GenericPollingUpdateData genericData)
	{
		if (setParentContainer(genericData) == false)
			return;

		// The state widget is redrawn only when the enabled bit, the data-system bit or the
		// forced-disable setting differs from what was last drawn; e.g. flags 1 then 3 redraws
		// because the data-system bit changed.
		if(genericData.isEnabled_b() != _cache_isEnabled || genericData.isEnabledIsControlledByDataSystem_b() != _cache_isEnabledIsControlledByDataSystem ||
			(byte)(forceDisableToggleButton ? 1 : 0) != _cache_forceDisableToggleButton)
        {
			// Enabled shows green with SHUTDOWN and disabled shows red with START; under
			// data-system control the button reads as controlled and cannot be clicked.
			if (genericData.isEnabled_b() == 1)
			{
				uiText_widgetHeader_state.setText(PoMgr._po("SPP_NATIVE_ENABLED", "ENABLED"));
				uiImage_widgetHeader_state.color = new Color(0.6f, 1f, 0f);

				if (genericData.isEnabledIsControlledByDataSystem() == false)
				{
					uiTextButton_stateToggle.setText(PoMgr._po("SPP_NATIVE_SHUTDOWN", "SHUTDOWN"));
					uiButton_stateToggle.buttonComponent.interactable = true;
				}
				else
				{
					uiTextButton_stateToggle.setText(PoMgr._po("SPP_NATIVE_DCS_CONTROLLED", "CONTROLLED BY DATA SYSTEM"));
					uiButton_stateToggle.buttonComponent.interactable = false;
				}
			}
			else
			{
				uiText_widgetHeader_state.setText(PoMgr._po("SPP_NATIVE_DISABLED", "DISABLED"));
				uiImage_widgetHeader_state.color = new Color(1f, 0.15294118f, 0f);

				if (genericData.isEnabledIsControlledByDataSystem() == false)
				{
					uiTextButton_stateToggle.setText(PoMgr._po("SPP_NATIVE_START", "START"));
					uiButton_stateToggle.buttonComponent.interactable = true;
				}
				else
				{
					uiTextButton_stateToggle.setText(PoMgr._po("SPP_NATIVE_DCS_CONTROLLED", "CONTROLLED BY DATA SYSTEM"));
					uiButton_stateToggle.buttonComponent.interactable = false;
				}
			}

			// Applied after the branches so the forced setting overrides any interactable value
			// chosen above.
			if(forceDisableToggleButton)
            {
				uiButton_stateToggle.buttonComponent.interactable = false;
			}

			_cache_isEnabled = genericData.isEnabled_b();
			_cache_isEnabledIsControlledByDataSystem = genericData.isEnabledIsControlledByDataSystem_b();
			_cache_forceDisableToggleButton = (byte)(forceDisableToggleButton ? 1 : 0);
		}
		
		
		if(spp_showPowerButton)
        {
			// Low-voltage objects read energyGridState and high-voltage objects poleGridState: 0
			// is offline, 1 strained, anything else online.
			byte gridState = genericData.energyGridState;
			if (relatedBOT.spp_gridCheckType == SPP_GridCheckType.HighVoltage)
			{
				gridState = genericData.poleGridState;
			}

			if (gridState != _cache_gridState)
			{
				// Stopping first means leaving the strained state always unregisters the
				// animation; the strained branch registers it again and sets no color itself.
				stopStrainedPowerAnimation();
				if (gridState == 0)
				{
					uiText_widgetHeader_grid.setText(PoMgr._po("SPP_NATIVE_OFFLINE", "OFFLINE"));
					uiImage_widgetHeader_grid.color = new Color(1f, 0.15294118f, 0f);
				}
				else if (gridState == 1)
				{
					startStrainedPowerAnimation();
					uiText_widgetHeader_grid.setText(PoMgr._po("SPP_NATIVE_STRAINED", "STRAINED"));
				}
				else
				{
					uiText_widgetHeader_grid.setText(PoMgr._po("SPP_NATIVE_ONLINE", "ONLINE"));
					uiImage_widgetHeader_grid.color = new Color(0.6f, 1f, 0f);
				}
				_cache_gridState = gridState;
			}
		}
	}

	/// <summary>
	/// Set the screen panel container to the correct grid connection, power, etc. state.
	/// Return false if there was a grid connection, power, etc. issue, true otherwise.
	/// </summary>
	private bool setParentContainer(GenericPollingUpdateData genericData)
    {
		// Checks run in priority order: missing foundation, then grid, then power; e.g. a panel
		// with no foundation and no grid shows only the missing-foundation container.
		if (genericData.isMissingFoundation == 1)
		{
			parentPanel.setContainer(ScreenPanelBase.SP_CONTAINER_MISSING_FOUNDATION);
		}
		else if (!spp_disableGridCheck && hasGrid(genericData) == false)
		{
			parentPanel.setContainer(ScreenPanelBase.SP_NO_GRID);
		}
		else if (!spp_disablePowerCheck && hasPower(genericData) == false)
		{
			parentPanel.setContainer(ScreenPanelBase.SP_NO_POWER);
		}
		else
		{
			parentPanel.setContainer(ScreenPanelBase.SP_CONTAINER_DEFAULT);
			return true;
		}
		return false;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool hasPower(GenericPollingUpdateData genericData)
    {
		// Low-voltage producers with a solid fuel manager count as powered whatever the grid
		// state.
		if (relatedBOT.spp_gridCheckType == SPP_GridCheckType.LowVoltage)
		{
			if(relatedBOT.type == BuildableObjectTemplate.BuildableObjectType.Producer && relatedBOT.hasFuelManagerSolid)
            {
				return true;
			}

			return genericData.energyGridState != 0;
		} else
        {
			return genericData.poleGridState != 0;
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool hasGrid(GenericPollingUpdateData genericData)
    {
		// The connection bytes must equal exactly 1; any other value counts as unconnected.
		if(relatedBOT.spp_gridCheckType == SPP_GridCheckType.HighVoltage)
        {
			if (genericData.hasHvgConnection == 1)
			{
				return true;
			} else
            {
				return false;
			}
        } else
        {
			// Same solid-fuel producer exemption as in hasPower.
			if (relatedBOT.type == BuildableObjectTemplate.BuildableObjectType.Producer && relatedBOT.hasFuelManagerSolid)
			{
				return true;
			}

			if (genericData.hasLvgConnection == 1)
			{
				return true;
			}
			return false;
		}
	}

	public void onClick_toggle()
    {
		// Only queues a lockstep event with the local player's username hash; the widget text
		// changes on a later refresh that reports the new flags.
		GameRoot.addLockstepEvent(new ToggleBuildableEntity(GameRoot.getClientCharacter().usernameHash, relatedEntityId));
	}

	public virtual void onClick_togglePowerGridFrame()
	{
		PowerGridFrame.showFrame(relatedEntityId);
	}

	/// <summary>
	/// At most one strut manager exists per panel; it is parented to this profile and moved last
	/// among its siblings so it draws above them.
	/// </summary>
	protected void openStrutManager(ulong entityId)
	{
		if(strutManagerPanel != null)
        {
			return;
        }

		strutManagerPanel = GameObject.Instantiate(ResourceDB.sp_strutManagerPanel, this.transform).GetComponent<SP_StrutManager>();
		strutManagerPanel.transform.SetAsLastSibling();
		strutManagerPanel.initialize(entityId, this);
	}

	protected void closeStrutManager()
	{
		if(strutManagerPanel == null)
        {
			return;
        }
		GameObject.Destroy(strutManagerPanel.gameObject);
		strutManagerPanel = null;
	}

	public void triggerCloseStrutManagerPanel()
	{
		closeStrutManager();
	}

	/// <summary>
	/// Takes effect on the next refresh, because the value is part of the state-widget cache check.
	/// </summary>
	public void setForceDisableToggleButton(bool forceDisableToggleButton)
    {
		this.forceDisableToggleButton = forceDisableToggleButton;
	}
}

/// <summary>
/// Six bytes with explicit offsets 0 to 5, one per field, so the layout is fixed.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 6)]
public struct GenericPollingUpdateData
{
	/// <summary>
	/// Bit 0 marks enabled and bit 1 marks data-system control; e.g. 3 means both, 2 means disabled
	/// but controlled.
	/// </summary>
	[FieldOffset(0)]
	public byte isEnabledFlags;

	[FieldOffset(1)]
	public byte isMissingFoundation;

	[FieldOffset(2)]
	public byte hasLvgConnection;

	[FieldOffset(3)]
	public byte hasHvgConnection;

	[FieldOffset(4)]
	public byte energyGridState;

	[FieldOffset(5)]
	public byte poleGridState;

	public bool isEnabled()
    {
		return (isEnabledFlags & 1) == 1;
	}

	/// <summary>
	/// The _b variants return 0 or 1 as bytes so they can be compared with the byte caches.
	/// </summary>
	public byte isEnabled_b()
    {
		return (byte)((isEnabledFlags & 1) == 1 ? 1 : 0);
	}

	public bool isEnabledIsControlledByDataSystem()
    {
		return (isEnabledFlags & 2) == 2;
	}

	public byte isEnabledIsControlledByDataSystem_b()
	{
		return (byte)((isEnabledFlags & 2) == 2 ? 1 : 0);
	}
}
