/*
 * Concrete screen panel with no behaviour beyond ScreenPanelBase.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class ScreenPanel : ScreenPanelBase
{
}
