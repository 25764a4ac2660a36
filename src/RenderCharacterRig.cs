/*
 * Holds the bones, skinned renderers and aim constraints of a character model. setRenderCharacter
 * links the model to its character. It points source 0 of the head and right scapula constraints
 * at the character's drill aim target, and the left scapula constraint at its tablet aim target.
 */
using UnityEngine;
using UnityEngine.Animations;
using RENMETIX;

public class RenderCharacterRig : MonoBehaviour
{
    [System.NonSerialized]
    public RenderCharacter renderCharacter;
    public Transform Rig_Elbow_R, Rig_ElbowPart1_R, Rig_ElbowPart1_L;
    public Transform Rig_Head, Rig_FootLeft, Rig_FootRight, Rif_Chest;

    public SkinnedMeshRenderer smr_hand_r, smr_hand_l, smr_body, smr_head;
    public AimConstraint aimConstraint_head, aimConstraint_scapula_r, aimConstraint_scapula_l;

    public RenderCharacterAnimator renderCharacterAnimator;

    public void setRenderCharacter(RenderCharacter render_character)
    {
        renderCharacter = render_character;
        // ConstraintSource is a struct, so each source is read, edited and written back with
        // SetSource. Each constraint must already have a source at index 0.
        var so = aimConstraint_head.GetSource(0);
        so.sourceTransform = render_character.drillAimConstraint;
        aimConstraint_head.SetSource(0, so);
        var so2 = aimConstraint_scapula_r.GetSource(0);
        so2.sourceTransform = render_character.drillAimConstraint;
        aimConstraint_scapula_r.SetSource(0, so2);
        var so3 = aimConstraint_scapula_l.GetSource(0);
        so3.sourceTransform = render_character.tabletAimConstraint;
        aimConstraint_scapula_l.SetSource(0, so3);
    }
}
