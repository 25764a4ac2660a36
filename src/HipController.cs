/*
 * Offsets the target transform's local position toward a requested world direction. The offset
 * eases toward the request each frame and is added on top of a base position, which is either
 * captured once in Awake or re-read every frame when enableAnimation is set.
 */
using UnityEngine;
public class HipController : MonoBehaviour
{
    public bool enableAnimation;
    [SerializeField] Transform targetTransform;
    public Transform LocalTransform
    {
        get{
            return targetTransform;
        }
    }

    public float depth = 0.1f;
    public float easeRate = 1;
    public void SetRequestedDirWS(Vector3 requestedDirWS, float requestedDepth){
        requestedDepth = Mathf.Max(requestedDepth, Mathf.Min(requestedDepth, depth));
        Vector3 currentLocalPos = LocalTransform.localPosition;
        LocalTransform.localPosition = Vector3.zero;
        // The world direction is converted to local space and scaled by the depth, so a unit
        // direction with depth 0.1 gives an offset of about 0.1 local units when the scale is 1.
        requestedPosLS = LocalTransform.worldToLocalMatrix.MultiplyVector(requestedDirWS) * requestedDepth;
        LocalTransform.localPosition = currentLocalPos;
    }

    Vector3 animatedPosLS;
    Vector3 requestedPosLS,currentPosLS;
    void Awake(){
        currentPosLS = Vector3.zero;
        animatedPosLS = LocalTransform.localPosition;
    }
    void LateUpdate(){
        // The base is taken from the position left by whatever wrote to the transform since the
        // last frame.
        if(enableAnimation)animatedPosLS = LocalTransform.localPosition;
        
        // Each frame closes a fraction easeRate × deltaTime of the gap; with rate 1 at 0.02 s,
        // that is 2%.
        currentPosLS = Vector3.Lerp(currentPosLS, requestedPosLS, easeRate*Time.deltaTime);

        LocalTransform.localPosition = animatedPosLS + currentPosLS;
    }
}
