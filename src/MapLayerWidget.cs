/*
 * Holds the label text and the toggle component for one map layer entry in the UI.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class MapLayerWidget : MonoBehaviour
{
	public TextMeshProUGUI text;
	public Toggle          toggle;
}
