/*
 * Unity view of a rail piece. In render mode 1 it places placeholder arrow sprites whose layout
 * depends on itemMode: values 0 to 7 map to five layouts, and any other value only logs a warning.
 * It then sets the default state-machine state. It builds its visual state machine with the
 * default helper, and when selected during play it draws gizmo cubes at the template's input and
 * output points.
 */
using UnityEngine;

public class AL_RailGO : AL_ObjectGO
{
    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId,
        int itemMode, Chunk anchoredChunk, Color c)
    {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
        if (renderMode == 1)
        {
            var t = transform.localScale;
            // The scale is held at one while the arrows are parented and placed, then restored at
            // the end. The restored scale therefore reaches the arrows through their parent for
            // every branch, including the warning branch.
            transform.localScale = Vector3.one;
            // Modes 0 and 1 share one layout: an arrow at the centre, plus two arrows at z -3.5
            // and 3.5 that are mirrored against each other by the sign of their z scale.
            if (itemMode == 0 || itemMode == 1)
            {
                var o1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                o1.transform.localPosition = new Vector3(0, 1, 0);
                o1.transform.localScale = new Vector3(1, 1, -1);
                var i1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                i1.transform.localPosition = new Vector3(0, 1, -3.5f);
                i1.transform.localRotation = Quaternion.Euler(0, 0, 0);
                i1.transform.localScale = new Vector3(1, 1, -1);
                var i2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                i2.transform.localPosition = new Vector3(0, 1, 3.5f);
                i2.transform.localRotation = Quaternion.Euler(0, 0, 0);
                i2.transform.localScale = new Vector3(1, 1, 1);
            }
            else if (itemMode == 2)
            {
                var o1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                o1.transform.localPosition = new Vector3(-2.6f, 1, 0);
                o1.transform.localScale = new Vector3(1, 1, -1);
                var i1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                i1.transform.localPosition = new Vector3(0, 1, -2.6f);
                i1.transform.localRotation = Quaternion.Euler(90, 90, 0);
                i1.transform.localScale = new Vector3(1, 1, -1);
                var o2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                o2.transform.localPosition = new Vector3(3.5f, 1, 0);
                o2.transform.localRotation = Quaternion.Euler(0, 90, 0);
                o2.transform.localScale = new Vector3(1, 1, 1);
                var i2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                i2.transform.localPosition = new Vector3(0, 1, 3.5f);
                i2.transform.localRotation = Quaternion.Euler(0, 0, 0);
                i2.transform.localScale = new Vector3(1, 1, 1);
            }
            else if (itemMode == 3)
            {
                var o1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                o1.transform.localPosition = new Vector3(-2.6f, 1, 0);
                o1.transform.localScale = new Vector3(1, 1, -1);
                var i1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                i1.transform.localPosition = new Vector3(0, 1, 2.6f);
                i1.transform.localRotation = Quaternion.Euler(90, 270, 0);
                i1.transform.localScale = new Vector3(1, 1, -1);
                var i2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                i2.transform.localPosition = new Vector3(0, 1, -3.5f);
                i2.transform.localRotation = Quaternion.Euler(0, 0, 0);
                i2.transform.localScale = new Vector3(1, 1, -1);
                var o2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                o2.transform.localPosition = new Vector3(3.5f, 1, 0);
                o2.transform.localRotation = Quaternion.Euler(0, 270, 0);
                o2.transform.localScale = new Vector3(1, 1, -1);
            }
            else if (itemMode == 4 || itemMode == 6)
            {
                var o1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                o1.transform.localPosition = new Vector3(0, 1.65f, 0);
                o1.transform.localRotation = Quaternion.Euler(67.5f, 90, 90);
                o1.transform.localScale = new Vector3(1, 1, -1);
                var i1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                i1.transform.localPosition = new Vector3(0, 1, -3.5f);
                i1.transform.localRotation = Quaternion.Euler(0, 0, 22.5f);
                i1.transform.localScale = new Vector3(1, 1, -1);
                var i2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                i2.transform.localPosition = new Vector3(0, 1, 3.5f);
                i2.transform.localRotation = Quaternion.Euler(0, 0, 22.5f);
                i2.transform.localScale = new Vector3(1, 1, 1);
            }
            else if (itemMode == 5 || itemMode == 7)
            {
                var o1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                o1.transform.localPosition = new Vector3(0, 1.65f, 0);
                o1.transform.localRotation = Quaternion.Euler(112.5f, 90, 90);
                o1.transform.localScale = new Vector3(1, 1, -1);
                var i1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                i1.transform.localPosition = new Vector3(0, 1, -3.5f);
                i1.transform.localRotation = Quaternion.Euler(0, 0, -22.5f);
                i1.transform.localScale = new Vector3(1, 1, -1);
                var i2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true);
                i2.transform.localPosition = new Vector3(0, 1, 3.5f);
                i2.transform.localRotation = Quaternion.Euler(0, 0, -22.5f);
                i2.transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                // Any other itemMode gets no arrows, only this warning.
                Debug.LogWarning("AL_RailGO MISSING IMPLEMENTATION for placeholder arrows");
            }

            transform.localScale = t;
        }

        // Runs for every render mode, after any arrow placement.
        VisualSMHelpers.SetDefaultSMIState(this);
    }

    public override VisualSM setupVisualSM(GameObject prefab)
    {
        // The state machine is built by the shared default helper from the given prefab.
        return VisualSMHelpers.CreateDefaultSM(prefab);
    }

    public override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        // Skipped outside play mode or without an entity or template, because the positions come
        // from them.
        if (Application.isPlaying == false || relatedEntityId == 0 || template == null)
        {
            return;
        }

        Gizmos.color = Color.green;
        // Each cube maps a rail template local offset to world space and adds half a unit to
        // centre it on its cell. Green marks the input origin, yellow the input target, blue the
        // output origin and red the output target.
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_rail_localOffset_inputOrigin,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.yellow;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_rail_localOffset_inputTarget,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_rail_localOffset_outputOrigin,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        Gizmos.color = Color.red;
        Gizmos.DrawCube(
            (Vector3) BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_rail_localOffset_outputTarget,
                buildOrientation, transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
    }
}
