using UnityEngine;

/// <summary>
/// HUD marker over another player's character, named after the player. It removes itself once
/// the character is gone.
/// </summary>
public class PlayerMarker : HUDMarker
{
    /// <summary>
    /// Places the marker above the character's head.
    /// </summary>
    static Vector3 sHeadOffset = new Vector3(0.0f, 2.2f, 0.0f);

    RenderCharacter renderCharacter;

    public void init(RenderCharacter renderCharacter)
    {
        base.init();

        this.renderCharacter = renderCharacter;
        if (renderCharacter.relatedCharacter != null)
        {
            uiText_description.setText(renderCharacter.relatedCharacter.username);
        }
        uiImage_icon.sprite = ResourceDB.resourceLinker.sprite_waypointMarker;
        fullCanvasGroup.alpha = 0.0f;
    }

    protected override bool UpdateMarkerPosition(ref Vector3 outPosition)
    {
        if (renderCharacter == null)
        {
            Destroy(gameObject);
            return false;
        }
        outPosition = renderCharacter.transform.position + sHeadOffset;
        return true;
    }

    protected override void UpdateSprites(float distance, float rotZ)
    {
        if (previousIconState != iconIsMarker)
        {
            uiImage_icon.sprite = iconIsMarker ? ResourceDB.resourceLinker.sprite_waypointMarker : ResourceDB.resourceLinker.sprite_waypointArrow;
            uiText_distance.gameObject.SetActive(iconIsMarker);
        }
        uiImage_icon.gameObject.transform.rotation = Quaternion.Euler(0.0f, 0.0f, iconIsMarker ? 0.0f : rotZ);

        // Fades in from 5 m and is fully shown from 10 m, so it does not cover a player close by.
        fullCanvasGroup.alpha = Mathf.Lerp(fullCanvasGroup.alpha, Mathf.Clamp01((distance - 5.0f) / 5.0f), Time.deltaTime * 2.0f);
    }
}
