/*
 * Turns a set of LookAtControllers and an optional HipController toward a target point, scaled by
 * a curiosity value. The target comes from SetTarget and ClearTarget, or, when a
 * CuriosityVisionCone sits on the same object, from the cone's first non-null locator, which
 * replaces any externally set target every frame. Curiosity is clamped to 0–100 when set. While no
 * target is set, it changes by curiosityDelta per second. LateUpdate eases each enabled
 * controller's direction and pushes it, together with the hip direction, to the controllers every
 * frame.
 */
using UnityEngine;
using System;
public class CuriousBehaviour : MonoBehaviour
{
    public const float MAX_CURIOSITY = 100f;
    public const float MIN_CURIOSITY = 0;

    public float curiosityDelta;
    /// <summary>
    /// Pairs one LookAtController with its own reaction speed; targetDirWS is runtime state and is
    /// kept out of serialization.
    /// </summary>
    [Serializable]
	public class Controller
	{
        public string id;
        public bool enabled;
        public LookAtController controller;
		[NonSerialized]
        public Vector3 targetDirWS;
        public float reactionSpeed = 1f;
        
    }
    float curiosity = 0;
    public Controller[] controllers;
    public HipController hipController;
    Vector3 hipTargetDirWS;
    float hipTargetDepth;
    bool isTargetSet = false;
    Vector3 targetPosition;
    public void SetTarget(Vector3 pos, float curiosityLevel){
        targetPosition = pos;
        // The level is clamped into range, so 150 becomes 100 and -5 becomes 0.
        curiosity = Mathf.Max(Mathf.Min(curiosityLevel, MAX_CURIOSITY), MIN_CURIOSITY);
        isTargetSet = true;
    }
    public void ClearTarget(){
        isTargetSet = false;
    }

    /// <summary>
    /// Seeding every direction with the object's forward makes controllers start out looking ahead
    /// instead of along a zero vector.
    /// </summary>
    void Awake(){
        Vector3 initialForward = transform.forward;
        foreach(Controller controller in controllers){
            controller.targetDirWS = initialForward;
        }
        hipTargetDirWS = initialForward;
    }
    void LateUpdate(){
        GameObject closestGameObject = null;
        // With a vision cone present, the cone decides the target each frame and overrides any
        // earlier SetTarget or ClearTarget call.
        if(TryGetComponent<CuriosityVisionCone>(out var visionCone)){
            foreach(var locator in visionCone.GetLocators()){
                if(locator == null) continue;
                closestGameObject = locator.gameObject;
                break;
            }
            if(closestGameObject != null){
                SetTarget(closestGameObject.transform.position, MAX_CURIOSITY);
            }else{
                ClearTarget();
            }
        }
        if(!isTargetSet) {
            // Curiosity only changes here while no target is set; with a target, it stays at the
            // level passed to SetTarget.
            curiosity += curiosityDelta * Time.deltaTime;
        }
        foreach(Controller controller in controllers){
            if(!controller.enabled) continue;

            // When curiosity is above zero and there is no target, the direction is left as it is;
            // at zero or below it snaps back to forward.
            if(curiosity > MIN_CURIOSITY){
                if(isTargetSet){
                    Vector3 posWS = targetPosition;
                    Vector3 targetDirection = (posWS-controller.controller.targetTransform.position).normalized;
                    // The Slerp fraction is deltaTime times reactionSpeed; at 0.016 s and speed 1,
                    // each frame covers 1.6% of the remaining angle. Vector3.Slerp clamps
                    // fractions above 1.
                    float speedFinal = Time.deltaTime * controller.reactionSpeed;
                    
                    controller.targetDirWS = Vector3.Slerp(controller.targetDirWS, targetDirection, speedFinal);
                }
            }else{
                controller.targetDirWS = transform.forward;
            }
            // The direction is sent every frame, so each enabled entry needs a non-null
            // controller.
            controller.controller.SetRequestedDirWS(controller.targetDirWS);

        }
        if(curiosity > MIN_CURIOSITY){
            if(isTargetSet){
                if(hipController){
                    hipTargetDirWS = (targetPosition - hipController.transform.position).normalized;
                    // The hip receives its own configured depth back as the requested depth.
                    hipTargetDepth = hipController.depth;
                }
                
            }
        }else{
            // A depth of zero makes the hip offset ease back to nothing.
            hipTargetDirWS = transform.forward;
            hipTargetDepth = 0;
        }
        if(hipController){
            hipController.SetRequestedDirWS(hipTargetDirWS, hipTargetDepth);
        }
    }
}
