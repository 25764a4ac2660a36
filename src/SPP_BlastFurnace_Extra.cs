/*
 * Holds the references and cached state for the extra blast furnace panel. These are containers
 * for the enabled, disabled and shutdown views, the temperature, content and shutdown readouts,
 * and two lists of content bars.
 */
#region "References"

using Sirenix.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

#endregion

public class SPP_BlastFurnace_Extra : ScreenPanelProfile_Native
{
	public GameObject container_enabled;
	public GameObject container_disabled;
	public GameObject container_shutdown;

	public GameObject container_hopperBarGrid;
	public GameObject container_outputGrid;

	public UIText uiText_temperature;
	public Image uiImage_temperature;
	public UIText uiText_content;
	public Image uiImage_content;
	public UIText uiText_temperatureInfo;

	public UIText uiText_shutdownTimer;
	public Image uiImage_shutdownTimer;
	public UIText uiText_shutdownSlagBuffer;
	public Image uiImage_shutdownSlagBuffer;
	public Image uiImage_shutdownSlagIcon;

	private BlastFurnaceModeTemplate craftingModeTemplate;
	/// <summary>
	/// Both lists start empty and hold the hopper and output content bar components.
	/// </summary>
	private List<SP_BlastFurnace_ContentBar> list_hopperBars = new List<SP_BlastFurnace_ContentBar>();
	private List<SP_BlastFurnace_ContentBar> list_outputBars = new List<SP_BlastFurnace_ContentBar>();

	/// <summary>
	/// The caches start at sentinel values such as ulong.MaxValue, 0xFF, long.MaxValue and -1
	/// rather than at defaults such as 0.
	/// </summary>
	private ulong _cache_craftingModeTemplateId = ulong.MaxValue;
	private byte _cache_enabledState = 0xFF;
	private byte _cache_shutdownProcedureActive = 0xFF;
	private long _cache_temperature = long.MaxValue;
	private float _cache_content = -1;
	private byte _cache_insufficientHotAir = 0xFF;
}
