/*
 * Holds editable data for the debug tools system. The performance test reads its objects, instance
 * count and extra spacing, and the asset is created from the menu and loaded by name from
 * Resources.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "YogsToolsTuning", menuName = "FOUNDRY/Tuning/YogsToolsTuning")]
public class YogsToolsTuning : ScriptableObject {
	public int instantiatePerformanceTestCount;
	public float instantiatePerformanceTestSpacing;
	public GameObject[] instantiatePerformanceTestObjects;

	public GameObject prefabWithNestedPrefab;

	public UnityEngine.Object objectForAssetBundleTest;

	public List<string> objectsWithStaleDependencies = new List<string>();
}
