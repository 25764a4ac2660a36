/*
 * Sets the day-night cycle each frame from an inspector slider, e.g. 0.25 becomes time 2500 of
 * 10000.
 */
using UnityEngine;

public class MainMenuScene : MonoBehaviour
{
	[Range(0f, 1f)]
	public float dayPercentage;

	private void Update()
	{
		CubeFactory.DayNightCycle.DayNightCycle.updateDayNightCycle((long)(10000f * dayPercentage), false);
	}
}
