/*
 * Each frame, rotates targetTransform (or this transform) so that the forward captured at Awake
 * points along targetDirection. The turn and tilt helpers adjust that direction in steps about
 * world Y or a horizontal axis.
 */
using UnityEngine;
public class RobotPupTest : MonoBehaviour
{
	public Vector3 targetDirection;
	public Transform targetTransform;
	Vector3 targetTransformLocalForward;
	
	void turnLeft(){
		targetDirection = Quaternion.Euler(0.0f,	-90.0f,	0.0f) * targetDirection;
	}
	void turnRight90(){
		targetDirection = Quaternion.Euler(0.0f,	90.0f,	0.0f) * targetDirection;
	}
	void turnLeft5(){
		targetDirection = Quaternion.Euler(0.0f,	-5.0f,	0.0f) * targetDirection;
	}
	void turnRight5(){
		targetDirection = Quaternion.Euler(0.0f,	5.0f,	0.0f) * targetDirection;
	}
	void lookUp5(){
		targetDirection = Quaternion.AngleAxis(5.0f, Vector3.Cross(targetDirection,Vector3.up)) * targetDirection;
	}
	void lookDown5(){
		targetDirection = Quaternion.AngleAxis(-5.0f, Vector3.Cross(targetDirection,Vector3.up)) * targetDirection;
	}
    void Awake()
    {
		if(targetTransform == null){
			targetTransform = transform;
		}
        targetDirection = transform.forward;
		// The root's forward is stored in the target's local space as the rest reference; w of 0
		// makes the matrix ignore translation.
		targetTransformLocalForward = targetTransform.worldToLocalMatrix * new Vector4(transform.forward.x,transform.forward.y,transform.forward.z,0);
    }

    // Update is called once per frame
    void LateUpdate()
    {
		// The local rotation is reset first so the conversion uses the parent frame without last
		// frame's rotation.
		targetTransform.localRotation = Quaternion.identity;
		Vector4 a = targetTransform.worldToLocalMatrix * new Vector4(targetDirection.x,targetDirection.y,targetDirection.z,0);
		// The rotation runs from the rest forward to the desired local direction; the Vector4
		// converts implicitly to Vector3.
		Quaternion b = Quaternion.FromToRotation(targetTransformLocalForward,a);
        targetTransform.localRotation = b;
    }
}
