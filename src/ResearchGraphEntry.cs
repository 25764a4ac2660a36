/*
 * Holds one editor-assigned Image used as an icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResearchGraphEntry : MonoBehaviour
{
	public Image icon;
}
