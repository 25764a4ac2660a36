/*
 * Asset warmup hooks for data cable connector locators. For placeholder prefabs each locator is
 * checked for an LODGroup and the DATA_CABLE_CONNECTOR tag, with errors logged, and then removed.
 * For full prefabs the locators on the on-disk prefab are sorted by connectorIdx, given their mesh
 * and transform data, and stored on the template, while the copies in the warmed-up instance are
 * destroyed.
 */
using UnityEngine;

public class DataCableConnectorLocatorProcessor : RENMETIX.AssetProcessor {
    public override void OnWarmupPlaceholderPrefab(BuildableObjectTemplate bot, GameObject warmedUpPlaceholderPrefab) {
        var locators = warmedUpPlaceholderPrefab.GetComponentsInChildren<DataCableConnectorLocator>();
        foreach (var locator in locators) {
            if (locator.GetComponent<LODGroup>() == null) {
                Debug.LogError("DataCableConnectorLocatorProcessor: missing lod group on connector " + locator.name + " on prefab " + warmedUpPlaceholderPrefab.name);
            }
            if (!locator.CompareTag("DATA_CABLE_CONNECTOR")) {
                Debug.LogError("DataCableConnectorLocatorProcessor: missing tag on dcc!");
            }

            Object.Destroy(locator.gameObject);
        }
    }

    public override void OnWarmupPrefab(BuildableObjectTemplate bot, GameObject warmedUpPrefab) {
        var prefabLocators = bot.prefabOnDisk.GetComponentsInChildren<DataCableConnectorLocator>();
        // Sorting makes array position follow connectorIdx, so connectors can be looked up in
        // index order.
        System.Array.Sort(prefabLocators, (x,y) => x.connectorIdx.CompareTo(y.connectorIdx));
        
        foreach (var connector in prefabLocators) {
            // Falls back to the locator's own MeshFilter when none is assigned; the scale is read
            // from that filter's transform, not from the locator's.
            var prefabMeshFilter = connector.meshFilter == null ? connector.GetComponent<MeshFilter>() : connector.meshFilter;
            connector.mesh = prefabMeshFilter.sharedMesh;
            connector.meshOffset = connector.transform.localPosition;
            connector.meshRotation = connector.transform.localRotation;
            connector.meshScale = prefabMeshFilter.transform.localScale;
        }
        bot.dataCableConnectorLocators = prefabLocators;

        var warmedUpLocators = warmedUpPrefab.GetComponentsInChildren<DataCableConnectorLocator>();
        foreach (var locator in warmedUpLocators) {
            Object.Destroy(locator.gameObject);
        }
    }
}
