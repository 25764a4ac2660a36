/*
 * Renders still images on demand through one scene camera, reached via a static singleton set in
 * Awake, so the shoot methods work only while that instance exists. Each shoot call positions and
 * configures the camera. recordImage then renders into the camera's target texture and copies the
 * pixels into a Texture2D: the reused helper for JPG bytes, or a new texture handed to the caller
 * as a sprite.
 */
using System;
using UnityEngine;

public class ImageCamera : MonoBehaviour
{
    public Camera imageCam;

    private static ImageCamera singleton;
    private Texture2D tex_jpgHelper;

    private void Awake()
    {
        singleton = this;
        tex_jpgHelper = new Texture2D(singleton.imageCam.targetTexture.width, singleton.imageCam.targetTexture.height, TextureFormat.ARGB32, false);
        // Disabled so the camera renders only when recordImage calls Render.
        imageCam.enabled = false;
    }

    private void OnDestroy()
    {
        singleton = null;
    }

    public static byte[] shootImageJPG(Vector3 cameraPos, Quaternion cameraRot, bool isOrthographic = false, float orthographicSize = 50f)
    {
        singleton.imageCam.orthographic = isOrthographic;
        singleton.imageCam.orthographicSize = orthographicSize;
        singleton.transform.position = cameraPos;
        singleton.transform.rotation = cameraRot;
        singleton.recordImage(singleton.tex_jpgHelper);
        return singleton.tex_jpgHelper.EncodeToJPG();
    }

    public static Sprite shootPerspectiveImageSprite(Vector3 fovCenter, Vector2Int blockSizeImage, out Texture2D out_tex2d)
    {
        singleton.imageCam.orthographic = false;
        float fieldOfView = singleton.imageCam.fieldOfView;
        float num;
        if (blockSizeImage.y > blockSizeImage.x)
        {
            // Height at which the larger block dimension exactly fills the view: size /
            // (2·tan(fov/2)). For 20 tall with a 60° vertical FOV, tan 30° ≈ 0.577 gives about
            // 17.3. Wider images use the horizontal FOV derived from the aspect.
            num = (float)blockSizeImage.y / (2f * Mathf.Tan(fieldOfView / 2f * ((float)Math.PI / 180f)));
        }
        else
        {
            num = (float)blockSizeImage.x / (2f * Mathf.Tan(Camera.VerticalToHorizontalFieldOfView(fieldOfView, singleton.imageCam.aspect) / 2f * ((float)Math.PI / 180f)));
        }
        singleton.transform.position = fovCenter + new Vector3(0f, num, 0f);
        // A 90° pitch points the camera straight down.
        singleton.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
        Texture2D texture2D = (out_tex2d = new Texture2D(singleton.imageCam.targetTexture.width, singleton.imageCam.targetTexture.height, TextureFormat.ARGB32, false));
        singleton.recordImage(texture2D);
        return Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
    }

    public static Sprite shootOrthographicImageSprite(Vector2 fovCenter, int cameraPosY, Vector2Int blockSizeImage, out Texture2D out_tex2d)
    {
        singleton.imageCam.orthographic = true;
        // orthographicSize is half the vertical extent. For wider images it is also divided by
        // aspect, so a 32-wide block at aspect 2 gives 8.
        if (blockSizeImage.y > blockSizeImage.x)
        {
            singleton.imageCam.orthographicSize = (float)blockSizeImage.y / 2f;
        }
        else
        {
            singleton.imageCam.orthographicSize = (float)blockSizeImage.x / 2f / singleton.imageCam.aspect;
        }
        singleton.transform.position = new Vector3(fovCenter.x, cameraPosY, fovCenter.y);
        singleton.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
        // A new texture on each call; the caller receives it through out_tex2d.
        Texture2D texture2D = (out_tex2d = new Texture2D(singleton.imageCam.targetTexture.width, singleton.imageCam.targetTexture.height, TextureFormat.ARGB32, false));
        singleton.recordImage(texture2D);
        return Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
    }

    private void recordImage(Texture2D tex_out)
    {
        // The previous active render texture is restored afterwards, so other rendering is not
        // redirected.
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = singleton.imageCam.targetTexture;
        singleton.imageCam.Render();
        // ReadPixels copies from the active render target, which is set to the camera's
        // target texture above.
        tex_out.ReadPixels(new Rect(0f, 0f, tex_out.width, tex_out.height), 0, 0);
        tex_out.Apply();
        RenderTexture.active = previous;
    }
}
