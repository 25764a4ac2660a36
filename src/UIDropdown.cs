/*
 * Holds the TMP_Dropdown found on the same GameObject when Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIDropdown : FUIT
{
	public TMP_Dropdown tmp_dropdown;

	void Awake()
	{ 
		tmp_dropdown = GetComponent<TMP_Dropdown>();
	}
}
