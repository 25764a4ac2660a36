/*
 * Marks a placement preview as valid or invalid by putting the green or red placeholder material
 * into every material slot of each listed skinned mesh.
 */
using UnityEngine;

public class CritterPlaceholder : MonoBehaviour
{
    public SkinnedMeshRenderer[] skinnedMeshRenderers = new SkinnedMeshRenderer[0];

    public void setValidationStatus(bool validationStatus)
    {
        foreach (var meshRenderer in this.skinnedMeshRenderers)
        {
            // sharedMaterials returns a copy, so the edited array has to be assigned back for the
            // change to appear.
            var sharedMaterials = meshRenderer.sharedMaterials;

            for (int i = 0; i < sharedMaterials.Length; i++)
            {
                sharedMaterials[i] = validationStatus ? ResourceDB.material_placeholder_green : ResourceDB.material_placeholder_red;
            }

            meshRenderer.sharedMaterials = sharedMaterials;
        }
    }
}
