using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using System;
using UnityEngine;
#if UNITY_EDITOR
#endif
/// <summary>
/// A new ScriptableObject type that serializes and deserializes its data using Odin's serialization system.
/// </summary>
[CreateAssetMenu(fileName = "NewAssemblyLineStages", menuName = "FOUNDRY/AssemblyLineStages")]
public class AssemblyLineStages : SerializedScriptableObject
{
    [OdinSerialize, NonSerialized]
    public AssemblyLineObjectTemplate.AssemblyStage[] stages;
}
