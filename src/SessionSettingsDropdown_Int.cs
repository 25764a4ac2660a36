/*
 * Dropdown option whose title is marked with Localize, paired with the int value it selects.
 */
using System;

[Serializable]
public struct SessionSettingsDropdown_Int
{
	[Localize("Session Settings Template dropdown option")]
	public string title;

	public int value;
}
