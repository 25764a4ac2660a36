/*
 * Asset holding the list of NetworkGhost prefabs, created from the editor asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NetworkGhostTuning", menuName = "FOUNDRY/Tuning/NetworkGhostTuning")]
public class NetworkGhostTuning : ScriptableObject
{
    public List<NetworkGhost> ghostPrefabs;
}
