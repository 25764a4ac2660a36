/*
 * Loads the scene named InitScene when this component wakes, ahead of scripts with default
 * execution order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[DefaultExecutionOrder(-100)]
public class FoundryBootStrapper : MonoBehaviour
{
	private void Awake()
	{
		SceneManager.LoadScene("InitScene");
	}
}
