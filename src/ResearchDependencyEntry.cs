/*
 * A row naming one research prerequisite, with a tick or cross showing whether it is researched.
 * Awake tints that icon with the preset's primary colour, and destroy removes the row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResearchDependencyEntry : MonoBehaviour
{
	private void Awake()
	{
		this.uiImage_state.color = GlobalStateManager.getUIPreset().color_primary;
	}

	public void setEntry(ResearchTemplate rt)
	{
		this.uiText_dependency.setText(rt.name);
		if (rt.isResearched(-1))
		{
			this.uiImage_state.sprite = ResourceDB.resourceLinker.sprite_tickMark;
			return;
		}
		this.uiImage_state.sprite = ResourceDB.resourceLinker.sprite_crossMark;
	}

	public void destroy()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public UIText uiText_dependency;

	public Image uiImage_state;
}
