/*
 * Destroys the filter's mesh along with the object, since Unity does not free runtime meshes
 * automatically.
 */
using UnityEngine;

public class OrePatchScanEntry : MonoBehaviour
{
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;
    void OnDestroy(){
        if(this.meshFilter.mesh != null){
            Destroy(this.meshFilter.mesh);
        }
    }
}
