/*
 * Each frame this component sphere-casts forward from the target transform and collects the
 * CuriosityLocator components that lie inside a view cone. Other components read the result
 * through GetLocators. The forward axis is worked out once in Awake, in the target's local space,
 * and turned back into world space whenever it is needed. The list is cleared and rebuilt in
 * LateUpdate, so readers see the result of the most recent LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
public class CuriosityVisionCone : MonoBehaviour
{
    public float viewAngle;
    public float viewDistance;
    private Vector3 forwardDirLS;
    public Transform targetTransform;

    private Transform LocalTransform
    {
        get{
            return targetTransform;
        }
    }
    private Transform RootTransform{
        get {
            return transform;
        }
    }
    private Vector3 ForwardDirWS{
        get {
            return LocalTransform.localToWorldMatrix.MultiplyVector(forwardDirLS);
        }
    }

    /// <summary>
    /// The root's rotation is set to identity for a moment so that forwardDirLS holds world forward
    /// in the target's local space, unaffected by the root's starting rotation; the rotation is
    /// restored afterwards. targetTransform must already be assigned when Awake runs.
    /// </summary>
    void Awake(){
        Quaternion srcRotation = RootTransform.localRotation;
        RootTransform.localRotation = Quaternion.identity;
        
        forwardDirLS = LocalTransform.worldToLocalMatrix.MultiplyVector(Vector3.forward).normalized;

        RootTransform.localRotation = srcRotation;
    }

    private List<CuriosityLocator> locators = new List<CuriosityLocator>();
    public List<CuriosityLocator> GetLocators(){
        return locators;
    }

    void OnDrawGizmos(){
        Vector3 dir = ForwardDirWS;
        Vector3 posStart = LocalTransform.position;
        Vector3 posEnd = posStart + dir*viewDistance;
        Gizmos.DrawLine(posStart,posEnd);
    }

    static RaycastHit[] tempResults = new RaycastHit[100];
    void LateUpdate(){
        Vector3 sourcePos = LocalTransform.position;
        Vector3 sourceForward = ForwardDirWS;
        // The cast radius is |sin(viewAngle)| times the distance; for example, viewAngle 30 and
        // viewDistance 10 give a radius of 5.
        float scanSphereRadius = Mathf.Abs(Mathf.Sin(viewAngle*Mathf.Deg2Rad)*viewDistance);

        // The buffer is static and holds 100 hits, so it is shared by all cones, and any hits
        // beyond 100 are dropped.
        int numResults = Physics.SphereCastNonAlloc(sourcePos, scanSphereRadius, sourceForward, tempResults, viewDistance);
        locators.Clear();
        for(int j = 0; j < numResults; j++){
            // Hits whose collider carries no CuriosityLocator are skipped.
            if(tempResults[j].collider.TryGetComponent<CuriosityLocator>(out CuriosityLocator locator)){
                Vector3 dirToLocator = (locator.transform.position - sourcePos).normalized;
                float angle = Vector3.Angle(dirToLocator, sourceForward);
                // The cone test uses half of viewAngle, so a viewAngle of 60 keeps locators up to
                // 30 degrees off the forward axis.
                if(angle <= viewAngle/2.0f){
                    locators.Add(locator);
                }
            }
        }
    }
}
