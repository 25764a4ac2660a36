/*
 * A toggle control whose refresh method updates only the text and colour of its state label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class InteractableToggle : InteractableObject
{
	public TextMeshProUGUI tmp_state;
	public TextMeshProUGUI tmp_button;
	public void refresh(string text, Color color)
	{
		this.tmp_state.text = text;
		this.tmp_state.color = color;
	}
}
