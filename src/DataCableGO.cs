/*
 * Shows one data cable piece as one of the template's model variants. updateVariant selects the
 * variant, sets state on a visual state machine instance if one exists, and otherwise also applies
 * material, rotation and scale. setupVisualSM builds one snapshot per variant from a temporary
 * prefab copy.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class DataCableGO : BuildableObjectGO {
    public MeshFilter meshFilter_modelType;
    public MeshRenderer meshRenderer_modelType;
    public Transform transform_modelType;
    /// <summary>
    /// 255 marks that no variant has been applied yet.
    /// </summary>
    [NonSerialized]
    public byte lastSetModelType = 255; //cannot set it to 0, as that might coincide with local data geometry update!

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    public override VisualSM setupVisualSM(GameObject prefab) {
        return new VisualSM(false).AddProperty("modelType", template.dataCableEntity_variants.Length).ForEveryState((sm,modelType) => {
            GameObject go = Instantiate(prefab);
            go.GetComponent<DataCableGO>().updateVariant((byte)modelType);
            sm.CreateGameObjectSnapshot(modelType, go);
            Destroy(go);
        });
    }

    public void updateVariant(byte modelType) {
        if (tryGetVisualSMI(out var sm)) {
            sm.SetState(modelType);
        }
        
        // An index beyond the variants falls back to variant 0, and with no variants nothing is
        // changed; with 3 variants, modelType 5 applies variant 0 and stores 0.
        if (template.dataCableEntity_variants.Length <= modelType) {
            if (template.dataCableEntity_variants.Length == 0) return;
            modelType = 0;
        }
        meshFilter_modelType.sharedMesh = template.dataCableEntity_variants[modelType].mesh;
        if (sm == null) {
            meshRenderer_modelType.sharedMaterial = template.dataCableEntity_variants[modelType].material;
            transform_modelType.localRotation = template.dataCableEntity_variants[modelType].rotation;
            transform_modelType.localScale = template.dataCableEntity_variants[modelType].scale;
        }
        lastSetModelType = modelType;
    }
}
