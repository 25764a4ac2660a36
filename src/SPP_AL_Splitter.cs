/// <summary>
/// Shows the priority level of each of a splitter's three outputs and lets the player cycle them.
/// Each updatePanel polls the native entity and refreshes the common panel data. It rewrites an
/// output's label only when that output's priority index differs from the cached one. The three
/// buttons send lockstep events for output 0, 1 or 2.
/// </summary>
public class SPP_AL_Splitter : ScreenPanelProfile_Native
{
	public UIText uiText_output01;
	public UIText uiText_output02;
	public UIText uiText_output03;

	/// <summary>
	/// Starting at 0xFF means the first successful poll writes each label, unless the native value
	/// is itself 0xFF.
	/// </summary>
	private byte _cache_output01 = 0xFF;
	private byte _cache_output02 = 0xFF;
	private byte _cache_output03 = 0xFF;

	public override void updatePanel()
	{
		AL_SplitterUpdateData pollingData = new AL_SplitterUpdateData();

		// Native call to get the most current dynamic data for this Entity.
		if (AL_SplitterGO.alSplitterEntity_queryPollingData(relatedEntityId, ref pollingData) == IOBool.iofalse)
		{
			// A failed query leaves the labels and caches as they were.
			return;
		}

		// Refresh the CommonUI data.
		refreshGenericScreenPanelData(pollingData.genericData);

		if (_cache_output01 != pollingData.priorityIdx_output01)
		{
			uiText_output01.setText(_getPriorityName(pollingData.priorityIdx_output01));

			_cache_output01 = pollingData.priorityIdx_output01;
		}

		if (_cache_output02 != pollingData.priorityIdx_output02)
		{
			uiText_output02.setText(_getPriorityName(pollingData.priorityIdx_output02));

			_cache_output02 = pollingData.priorityIdx_output02;
		}

		if (_cache_output03 != pollingData.priorityIdx_output03)
		{
			uiText_output03.setText(_getPriorityName(pollingData.priorityIdx_output03));

			_cache_output03 = pollingData.priorityIdx_output03;
		}
	}

	private string _getPriorityName(byte idx)
	{
		switch (idx)
		{
			case 0: return PoMgr._po("SPP_AL_SPLITTER_PRIORITY_LOW", "Low");
			case 1: return PoMgr._po("SPP_AL_SPLITTER_PRIORITY_MEDIUM", "Medium");
			case 2: return PoMgr._po("SPP_AL_SPLITTER_PRIORITY_HIGH", "High");
			// Any index other than 0, 1 or 2 shows a placeholder instead of a translated name.
			default: return "---";
		}
	}

	// Unity Event (UI) that was attached via editor to the Button of this prefab.
	public void onButtonClick01()
	{
		GameRoot.addLockstepEvent(new AL_SplitterTogglePriorityEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, 0));
	}

	public void onButtonClick02()
	{
		GameRoot.addLockstepEvent(new AL_SplitterTogglePriorityEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, 1));
	}

	public void onButtonClick03()
	{
		GameRoot.addLockstepEvent(new AL_SplitterTogglePriorityEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, 2));
	}
}
