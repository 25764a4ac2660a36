/*
 * Holds references to a Button, a TextMeshPro label and an Image; no logic.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#nullable enable
public sealed class BiomeGridButton : MonoBehaviour
{
  public Button button;
  public TextMeshProUGUI text;
  public Image backgroundSelectedImage;
}
