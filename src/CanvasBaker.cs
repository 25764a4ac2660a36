using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.SceneManagement;

/// <summary>
/// Renders a canvas through a dedicated camera and returns the result as a compressed, mipmapped
/// texture.
/// </summary>
public class CanvasBaker : MonoBehaviour
{
    public Camera bakingCamera;

    public Texture2D BakeTexture(BakedCanvas canvas)
    {
        Texture2D tex2d;
        
        // The canvas is drawn by this camera during the Render call below.
        canvas.canvas.worldCamera = bakingCamera;

        //This Render Texture is used to render the image
        RenderTexture renderTexture = new RenderTexture(canvas.Width, canvas.Height, 0, GraphicsFormat.R8G8B8A8_SRGB);
        //Make the camera's target texture the render texture we made
        bakingCamera.targetTexture = renderTexture;
        //Render the camera's view to the render texture we made
        bakingCamera.Render();
        //Set the camera's target texture as null to allow us to read the contents from the render texture now
        bakingCamera.targetTexture = null;

        //Render Texture is a GPU friendly texture, so to read it we need to convert it to a Texture2D, which is a CPU side texture
        //Save the currently active camera render texture so that we can revert back to it later
        RenderTexture currentRenderTexture = RenderTexture.active;
        //Now make our temporary render texture, the render target, that all the textures are rendered to
        RenderTexture.active = renderTexture;

        //Set the pixels of our Texture2D to the pixels from our Render Texture
        tex2d = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, true);
        // ReadPixels reads from RenderTexture.active, hence the swap above; the last argument
        // recalculates mipmaps. RGB24 drops the alpha of the rendered image.
        tex2d.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0, true);
        
        //Restore the render texture that was active before
        RenderTexture.active = currentRenderTexture;

        //Destroy no longer used textures
        if (Application.isEditor)
            DestroyImmediate(renderTexture);
        else
            Destroy(renderTexture);

        // Uploads the read pixels to the GPU before compressing.
        tex2d.Apply(updateMipmaps: true);
        tex2d.Compress(highQuality: true);

        return tex2d;
    }
    
    public static CanvasBaker CreateBaker()
    {
        // Loads the prefab named "CanvasBaker" from a Resources folder. The caller owns the
        // instance and releases it with DestroyBaker.
        var bakeWorld = Instantiate(Resources.Load<CanvasBaker>("CanvasBaker"));
        return bakeWorld;
    }

    public static void DestroyBaker(CanvasBaker baker)
    {
        // Destroy only works in play mode; edit mode needs DestroyImmediate.
        if (Application.isPlaying)
            Destroy(baker.gameObject);
        else
            DestroyImmediate(baker.gameObject);
    }
}
