/*
 * Holds two systems driven by world events. ButtonAnimatorSystem pushes a transform a short way
 * along one of its axes and back. It steps every active animation once per update and drops
 * finished or destroyed ones. CameraFrustumSystem forwards Unity's pre-cull, pre-render and
 * post-render callbacks as world events, but only for the camera passed to SetCamera. On each late
 * update it also recomputes that camera's six frustum planes into arrays it reuses.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;


public class ButtonAnimatorSystem : RENMETIX.SystemManager.System
{
    public enum LocalAnimationVector
    {
        YPos,
        YNeg,
        ZPos,
        ZNeg,
        XPos,
        XNeg,
    }
    
    /// <summary>
    /// A struct, so the update loop copies each entry out, changes it, and writes it back.
    /// </summary>
    struct Animation
    {
        public bool isAnimatingDown;
        public float animTime;
        public Vector3 initialPosition;
        public Transform transform;
        public LocalAnimationVector animationVector;
    }

    private List<Animation> animations = new List<Animation>();

    /// <summary>
    /// initialPosition is the rest position in parent-local space, and the transform returns to it
    /// at the end. Two animations on one transform both write localPosition, so the later entry in
    /// the list wins each frame.
    /// </summary>
    public void StartAnimation(Transform transform, Vector3 initialPosition, LocalAnimationVector animationVector)
    {
        animations.Add(new Animation()
        {
            isAnimatingDown = true,
            animTime =  0.0f,
            initialPosition = initialPosition,
            transform = transform,
            animationVector = animationVector,
        });
    }

    [EventHandler]
    void handle(OnUpdate a)
    {
        // Unity's == null also matches destroyed objects, so animations on destroyed transforms
        // are dropped before they are used.
        animations.RemoveAll(x => x.transform == null);
        
        var dt = Time.deltaTime;

        for (int i = 0; i < animations.Count; i++)
        {
            var anim = animations[i];

            var vector = Vector3.up;
            // The transform's axes are world-space directions. They are turned into parent space
            // below because localPosition is in parent space, so the transform needs a parent.
            switch (anim.animationVector)
            {
                case LocalAnimationVector.YPos:
                    vector = anim.transform.up;
                    break;
                case LocalAnimationVector.YNeg:
                    vector = -anim.transform.up;
                    break;
                case LocalAnimationVector.ZPos:
                    vector = anim.transform.forward;
                    break;
                case LocalAnimationVector.ZNeg:
                    vector = -anim.transform.forward;
                    break;
                case LocalAnimationVector.XPos:
                    vector = anim.transform.right;
                    break;
                case LocalAnimationVector.XNeg:
                    vector = -anim.transform.right;
                    break;
            }
            
            // convert to the parent's local space
            vector = anim.transform.parent.InverseTransformVector(vector).normalized;


            const float m = 0.023f;
            const float animationTime = 0.12f;
            if (anim.isAnimatingDown)
            {
                anim.animTime += Time.deltaTime;
                // The offset points against the chosen axis, so YPos moves the button along -up.
                // At animTime 0.06 it sits 0.0115 units from rest, and at 0.12 it reaches the full
                // 0.023.
                Vector3 offset = -vector * m * Mathf.Clamp01(anim.animTime / animationTime);
                anim.transform.localPosition = anim.initialPosition + offset;

                // On the frame the press completes, the button stays at full depth; the return
                // starts on the next frame, with animTime reset.
                if (anim.animTime >= animationTime)
                {
                    anim.isAnimatingDown = false;
                    anim.animTime = 0.0f;
                }
            }
            else
            {
                anim.animTime += Time.deltaTime;
                // Mirrors the press: the offset shrinks to zero as animTime reaches 0.12, so the
                // last frame sets the rest position exactly.
                Vector3 offset = -vector * m * (1 - Mathf.Clamp01(anim.animTime / animationTime));
                anim.transform.localPosition = anim.initialPosition + offset;
            }

            // Writes the changed copy back; without this the list keeps the old state.
            animations[i] = anim;
        }
        
        // 0.12f must match animationTime above; only entries in the return phase are removed, so a
        // press never ends early.
        animations.RemoveAll(x => !x.isAnimatingDown && x.animTime >= 0.12f);
    }
}

public class CameraFrustumSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// The same delegate instances are added in OnAddedToWorld and removed in OnRemovedFromWorld.
    /// </summary>
    Camera.CameraCallback onPreRenderCB;
    Camera.CameraCallback onPostRenderCB;
    Camera.CameraCallback onPreCullCB;
    
    private Camera camera;

    public override void OnAddedToWorld()
    { 
        onPreCullCB = OnUnityCameraPreCull;
        onPreRenderCB = OnUnityCameraPreRender;
        onPostRenderCB = OnUnityCameraPostRender;
        
        Camera.onPreCull += onPreCullCB; 
        Camera.onPreRender += onPreRenderCB; 
        Camera.onPostRender += onPostRenderCB;
    }

    public override void OnRemovedFromWorld()
    {
        Camera.onPreCull -= onPreCullCB;
        Camera.onPreRender -= onPreRenderCB;
        Camera.onPostRender -= onPostRenderCB;
    }

    public void SetCamera(Camera camera)
    {
        this.camera = camera;
    }

    public Camera getCamera()
    {
        return camera;
    }

    void OnUnityCameraPreCull(Camera camera)
    {
        // Unity raises these callbacks for every camera; all but the camera passed to SetCamera
        // are ignored.
        if (camera != this.camera)
            return;

        World.Events.Trigger(new OnCameraPreCull() {camera = camera});
    }

    void OnUnityCameraPreRender(Camera camera)
    {
        if (camera != this.camera)
            return;

        World.Events.Trigger(new OnCameraPreRender() {camera = camera});
    }

    void OnUnityCameraPostRender(Camera camera)
    {
        if (camera != this.camera)
            return;
        
        World.Events.Trigger(new OnCameraPostRender() {camera = camera});
    }

    /// <summary>
    /// Reused across frames, so callers holding the array see it overwritten on each late update.
    /// </summary>
    Plane[] frustumPlanes = new Plane[6];

    public Plane[] GetFrustumPlanes()
    {
        return frustumPlanes;
    }

    Vector4[] frustumPlaneVector4s = new Vector4[6];

    public Vector4[] GetFrustumPlaneVector4s()
    {
        return frustumPlaneVector4s;
    }

    [EventHandler]
    void Handle(OnLateUpdate a)
    {
        // Until SetCamera is called, both plane arrays keep their default zero values.
        if (camera == null)
            return;

        GeometryUtility.CalculateFrustumPlanes(camera, frustumPlanes);

        for (int i = 0; i < frustumPlanes.Length; i++)
        {
            var plane = frustumPlanes[i];
            // Packs each plane as (normal, distance), so dot(xyz, p) + w gives the signed distance
            // of point p from that plane.
            frustumPlaneVector4s[i] = new Vector4(plane.normal.x, plane.normal.y, plane.normal.z, plane.distance);
        }
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Object("Camera:", camera);
    }
}
