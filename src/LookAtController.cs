/*
 * Rotates a transform so that its rest forward axis turns toward a requested world direction.
 * Turning follows a speed profile with acceleration and deceleration, an optional cap on the angle
 * away from rest, and an optional lock to the horizontal plane. Directions arrive through
 * SetRequestedDirWS or the debug turn helpers and are applied in LateUpdate. currentRotation holds
 * the look rotation, which is multiplied onto initialRotationLS; for non-root transforms,
 * initialRotationLS follows external rotation changes while enableAnimation is set.
 */
using UnityEngine;
public class LookAtController : MonoBehaviour
{
    public string id;
    /// <summary>
    /// The cap is in degrees, measured from the rest forward; the default of float.MaxValue leaves
    /// the target unclamped.
    /// </summary>
    public float maxTurnAngle = float.MaxValue;
    public float turnAcceleration;
    public float turnDeceleration;
    public float turnSpeed;
    public Transform targetTransform;
    public bool lockToXZ;
    public bool enableAnimation = true;

    Vector3 forwardDirLS;
    Vector3 requestedDirWS;
    public Transform RootTransform
    {
        get{
            return transform;
        }
    }
    public Transform LocalTransform
    {
        get{
            return targetTransform;
        }
        set{
            targetTransform = value;
        }
    }

    /// <summary>
    /// Each helper rotates the stored debug direction cumulatively about world Y, so calling
    /// turnRight90 twice ends up facing the opposite way.
    /// </summary>
    void turnLeft90(){
        SetDebugDirWS(Quaternion.Euler(0.0f,	-90.0f,	0.0f));
    }
    void turnRight90(){
        SetDebugDirWS(Quaternion.Euler(0.0f,	90.0f,	0.0f));
    }
    void turnLeft30(){
        SetDebugDirWS(Quaternion.Euler(0.0f,	-30.0f,	0.0f));
    }
    void turnRight30(){
        SetDebugDirWS(Quaternion.Euler(0.0f,	30.0f,	0.0f));
    }
    void turnLeft180(){
        SetDebugDirWS(Quaternion.Euler(0.0f,	-180.0f,	0.0f));
    }
    void turnRight180(){
        SetDebugDirWS(Quaternion.Euler(0.0f,	180.0f,	0.0f));
    }
    void lookUp30(){
        // The tilt axis is the cross product of a direction with world up, which is zero when that
        // direction is vertical.
        SetDebugDirWS(Quaternion.AngleAxis(30.0f, Vector3.Cross(requestedDirWS,Vector3.up)));
    }
    void lookDown30(){
        SetDebugDirWS(Quaternion.AngleAxis(-30.0f, Vector3.Cross(debugDirWS,Vector3.up)));
    }

    Vector3 debugDirWS;
    /// <summary>
    /// debugDirWS starts at the root's forward in Awake and accumulates every rotation applied to
    /// it.
    /// </summary>
    void SetDebugDirWS(Quaternion rotation){
        debugDirWS = rotation * debugDirWS;
        SetRequestedDirWS(debugDirWS);
    }
    /// <summary>
    /// The direction is only stored; LateUpdate normalizes it, so any length is accepted.
    /// </summary>
    public void SetRequestedDirWS(Vector3 dirWS){
        requestedDirWS = dirWS;
    }
    bool isRoot;
    Quaternion initialRotationLS = Quaternion.identity;
    Quaternion currentRotation = Quaternion.identity;

    void Awake(){
        debugDirWS = RootTransform.forward;

        // Without an assigned target, the component drives its own transform.
        if(LocalTransform == null) LocalTransform = RootTransform;
        isRoot = LocalTransform.parent == null;
        // A root transform's starting rotation becomes the look rotation; otherwise, it becomes
        // the base that the look rotation is layered on.
        if(isRoot){
            currentRotation = LocalTransform.localRotation;
        }else{
            initialRotationLS = LocalTransform.localRotation;
        }

        requestedDirWS = RootTransform.forward;
        
        // Both rotations are set to identity so forwardDirLS is world forward in the rest local
        // frame; the root's facing is restored through its forward afterwards.
        RootTransform.localRotation = Quaternion.identity;
        LocalTransform.localRotation = Quaternion.identity;
        forwardDirLS = LocalTransform.worldToLocalMatrix.MultiplyVector(Vector3.forward);
        LocalTransform.localRotation = initialRotationLS;

        RootTransform.forward = requestedDirWS;
    }
    Quaternion lastAppliedRotationLS = Quaternion.identity;
    void LateUpdate(){
        // If something else has changed the rotation since the last frame, that change becomes the
        // new base, so the look rotation stays layered on top of it.
        if(!isRoot && enableAnimation && lastAppliedRotationLS != LocalTransform.localRotation){
            initialRotationLS = LocalTransform.localRotation;
        }

        Animator animator = GetComponent<Animator>();

        float deltaTime = Time.deltaTime;
        
        Vector3 targetDirWS = getLockedNormalizedDir(requestedDirWS);
        {
            // The rest forward is measured with the local rotation set to identity, so the cap
            // applies relative to rest rather than to the current pose.
            LocalTransform.localRotation = Quaternion.identity;
            Vector3 currentForwardWS = LocalTransform.localToWorldMatrix.MultiplyVector(forwardDirLS);
            if(currentForwardWS != targetDirWS){
                float targetMaxTurnAngle = Vector3.Angle(currentForwardWS, targetDirWS);
                // Example: a target 90 degrees from rest with maxTurnAngle 45 gives a fraction of
                // 0.5, which slerps to 45 degrees.
                float iterative = Mathf.Clamp01(Mathf.Min(targetMaxTurnAngle, maxTurnAngle) / targetMaxTurnAngle);
                targetDirWS = Vector3.Slerp(currentForwardWS, targetDirWS,iterative);
            }
            LocalTransform.localRotation = currentRotation;
        }

        Vector3 currentDirWS = getLockedNormalizedDir(LocalTransform.localToWorldMatrix.MultiplyVector(forwardDirLS));

        // A dot product above 0.999 means roughly 2.6 degrees or less; this counts as arrived and
        // stops all turning.
        if(Vector3.Dot(targetDirWS,currentDirWS) > 0.999){
            currentTurnSpeed = 0;
            targetTurnSpeed = 0;
        }else{

            float turnAngle = 0;
        
            // Vector3.Angle returns an unsigned angle from 0 to 180.
            if(currentDirWS != targetDirWS) turnAngle = Vector3.Angle(currentDirWS, targetDirWS);
            
            if(turnAngle < 0){
                targetTurnSpeed = -turnSpeed;
            }else{
                targetTurnSpeed = turnSpeed;
            }
            
            bool shouldDecelerate = false;
            if (turnAngle > 0.0f && currentTurnSpeed > 0.0f || turnAngle < 0.0f && currentTurnSpeed < 0.0f){
                // The stopping angle is speed²/(2·deceleration); at 90°/s with a deceleration of
                // 180°/s², braking starts once 22.5 degrees or less remain.
                shouldDecelerate = Mathf.Abs(currentTurnSpeed*currentTurnSpeed / (2 * turnDeceleration)) >= Mathf.Abs(turnAngle);
            }

            if(shouldDecelerate){
                targetTurnSpeed = 0;
            }

            if(currentTurnSpeed != targetTurnSpeed){
                bool sameSign = (currentTurnSpeed > targetTurnSpeed && targetTurnSpeed >= 0f) || (currentTurnSpeed < targetTurnSpeed && targetTurnSpeed <= 0.0f);
                // The speed accelerates toward the target speed at turnAcceleration per second and
                // is clamped so it never passes the target.
                if((currentTurnSpeed < targetTurnSpeed && targetTurnSpeed > 0.0f) || (currentTurnSpeed > targetTurnSpeed && targetTurnSpeed <= 0.0f)){ // ACCELERATE 
                    if(targetTurnSpeed > 0.0f){
                        currentTurnSpeed += turnAcceleration*deltaTime;
                        currentTurnSpeed = Mathf.Min(currentTurnSpeed, targetTurnSpeed);
                    }else{
                        currentTurnSpeed -= turnAcceleration*deltaTime;
                        currentTurnSpeed = Mathf.Max(currentTurnSpeed, targetTurnSpeed);
                    }
                }else if(sameSign) { // DECELERATE
                    if(currentTurnSpeed > 0.0f){
                        currentTurnSpeed -= turnDeceleration*deltaTime;
                        currentTurnSpeed = Mathf.Max(currentTurnSpeed, targetTurnSpeed);
                    }else{
                        currentTurnSpeed += turnDeceleration*deltaTime;
                        currentTurnSpeed = Mathf.Min(currentTurnSpeed, targetTurnSpeed);
                    }
                }
            }
        }

        if(currentTurnSpeed != 0){
            LocalTransform.localRotation = Quaternion.identity;
            Matrix4x4 m = LocalTransform.worldToLocalMatrix;
            Vector3 _targetDirLS = m.MultiplyVector(targetDirWS);
            Vector3 _currentDirLS = m.MultiplyVector(currentDirWS);
            // This converts degrees per second into a Slerp fraction of the remaining angle; at
            // 60°/s, 0.02 s and 30 degrees remaining, the fraction is 0.04, which is 1.2 degrees.
            float speedFinal = currentTurnSpeed * deltaTime / Vector3.Angle(_currentDirLS, _targetDirLS);
            Vector3 _newCurrentDirLS = Vector3.Slerp(_currentDirLS, _targetDirLS,speedFinal);
            // Skips rotations whose new direction has no length.
            if( _newCurrentDirLS.sqrMagnitude > 0.0f){
                // The look rotation is rebuilt from rest forward to the new direction, both
                // measured in the identity local frame.
                currentRotation = Quaternion.FromToRotation(forwardDirLS, _newCurrentDirLS);
            }
        }
        LocalTransform.localRotation = currentRotation * initialRotationLS;
        // The applied rotation is stored so the next frame can detect outside changes.
        lastAppliedRotationLS = LocalTransform.localRotation;
    }
    public float currentTurnSpeed;
    public float targetTurnSpeed;
    Vector3 getLockedNormalizedDir(Vector3 dir){
        // With the lock on, a purely vertical direction becomes a zero vector once normalized.
        if(lockToXZ) dir.y = 0;
        return dir.normalized;
    }
}
