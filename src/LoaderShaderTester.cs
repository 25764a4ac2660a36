/*
 * Inspector context-menu action that writes the current time since level load into the test
 * material's start-time property.
 */
using UnityEngine;

public class LoaderShaderTester : MonoBehaviour
{
	public Material testMaterial;

	private static int START_TIME_ID = Shader.PropertyToID("_StartTime");

	[ContextMenu("Start Pickup Animation")]
	private void startPickupAnimation()
	{
		testMaterial.SetFloat(START_TIME_ID, Time.timeSinceLevelLoad);
	}
}
