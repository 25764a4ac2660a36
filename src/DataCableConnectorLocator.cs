/*
 * Holds the meshes and indicator materials for one data cable connector and swaps them when its
 * indicator state or connector variant changes. setIndicatorState uses the default mesh pair for
 * variant 0 and alternativeConnectors[variant - 1] otherwise, and remembers the last shown states
 * so unchanged values are not reassigned. The mesh, offset, rotation and scale fields are filled
 * by the warmup processor from the on-disk prefab.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class DataCableConnectorLocator : MonoBehaviour {
    public int connectorIdx;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;
    public Mesh regularMesh;
    public Mesh alternativeIndicatorMesh;
    public Material material_indicatorGreen;
    public Material material_indicatorRed;

    [NonSerialized]
    public Mesh mesh;
    [NonSerialized]
    public Vector3 meshOffset = Vector3.zero;
    [NonSerialized]
    public Quaternion meshRotation = Quaternion.identity;
    [NonSerialized]
    public Vector3 meshScale = Vector3.zero;
    [NonSerialized]
    public bool lastShowIndicatorState;
    [NonSerialized]
    public bool lastIndicatorState;

    /// <summary>
    /// Starts at int.MaxValue, so a first call with any smaller index forces both mesh and material
    /// to be applied.
    /// </summary>
    int lastAlternateVersion = int.MaxValue;
    
    [Serializable]
    public class AlternativeConnector {
        public Mesh regularMesh;
        public Mesh alternativeIndicatorMesh;
    }
    public AlternativeConnector[] alternativeConnectors = new AlternativeConnector[0];

    public void setIndicatorState(bool showIndicator, bool indicatorState, int alternateVersion) {
        if (meshFilter == null || meshRenderer == null) {
            return;
        }

        Mesh regularMesh = this.regularMesh; Mesh alternativeIndicatorMesh = this.alternativeIndicatorMesh;

        // Example: variant 2, which a right-curving conveyor reports, reads
        // alternativeConnectors[1]; the array needs at least that many entries.
        if (alternateVersion > 0) {
            regularMesh = alternativeConnectors[alternateVersion - 1].regularMesh;
            alternativeIndicatorMesh = alternativeConnectors[alternateVersion - 1].alternativeIndicatorMesh;
        }
        
        bool forceRefresh = false;
        if (alternateVersion != lastAlternateVersion) {
            forceRefresh = true;
            lastAlternateVersion = alternateVersion;
        }
        
        if (lastShowIndicatorState != showIndicator || forceRefresh) { //no point in setting it again
            meshFilter.sharedMesh = showIndicator ? alternativeIndicatorMesh : regularMesh;
            lastShowIndicatorState = showIndicator;
        }

        if (lastIndicatorState != indicatorState || forceRefresh) { //no point in setting it again
            meshRenderer.sharedMaterial = indicatorState ? material_indicatorGreen : material_indicatorRed;
            lastIndicatorState = indicatorState;
        }
    }
}
