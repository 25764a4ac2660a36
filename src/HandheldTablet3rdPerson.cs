using UnityEngine;

public class HandheldTablet3rdPerson : MonoBehaviour
{
    public SkinnedMeshRenderer meshRenderer;
    public Material[] materialsByMode = new Material[0];
    public Renderer[] tintableRenderers;

    /// <summary>
    /// Mode n uses materialsByMode[n-1] for material slot 1; mode 0, negative modes and modes
    /// past the array length change nothing.
    /// </summary>
    public void setMode(int mode)
    {
        if (mode <= 0)
            return;

        if (mode > materialsByMode.Length)
            return;

        var mats = meshRenderer.sharedMaterials;
        mats[1] = materialsByMode[mode - 1];

        meshRenderer.sharedMaterials = mats;
    }
}
