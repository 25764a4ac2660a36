/*
 * ScriptableObject asset, created from the editor's asset menu, that holds a row count, a column
 * count, a spacing and a prefab.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AssemblyLineBenchmarkTuning", menuName = "FOUNDRY/Tuning/AssemblyLineBenchmarkTuning")]
public class AssemblyLineBenchmarkTuning : ScriptableObject {
    public int rows;
    public int columns;
    public float spacing;
    public GameObject prefab;
}
