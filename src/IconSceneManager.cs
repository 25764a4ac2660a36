/*
 * Renders an icon scene camera into a render texture, saves it as a PNG and can hand the file to a
 * resize script; the other methods set up the camera and four corner labels before a shot.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;

public class IconSceneManager : MonoBehaviour
{
	public RenderTexture renderTexture;
	public Camera imageCamera;

	public TextMeshProUGUI tmp_topLeft;
	public TextMeshProUGUI tmp_bottomRight;
	public TextMeshProUGUI tmp_topRight;
	public TextMeshProUGUI tmp_bottomLeft;
	public TMP_FontAsset[] fonts;
	public bool generateResizedIcons = true;

	public void shoot(string iconName, string outputFolder, bool generateResizedIcons)
	{
		imageCamera.targetTexture = renderTexture;
		imageCamera.Render();
		// ReadPixels copies from the active render texture, so it is set here and cleared once the
		// copy is applied.
		RenderTexture.active = renderTexture;
		Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false, false);
		texture.ReadPixels(new Rect(0f, 0f, renderTexture.width, renderTexture.height), 0, 0);
		texture.Apply();
		RenderTexture.active = null;
		byte[] pngBytes = ImageConversion.EncodeToPNG(texture);
		// The temporary texture is destroyed once encoded, so repeated shots don't accumulate
		// textures.
		UnityEngine.Object.DestroyImmediate(texture);
		if (string.IsNullOrEmpty(iconName))
		{
			iconName = "0_shoot_" + DateTime.UtcNow.ToFileTimeUtc();
		}

		// outputFolder is joined without a separator, so it must end with one; the later path also
		// assumes it is relative to the working directory.
		string filePath = outputFolder + iconName + ".png";
		if (!Directory.Exists(outputFolder))
		{
			Directory.CreateDirectory(outputFolder);
		}

		File.WriteAllBytes(filePath, pngBytes);
		if (generateResizedIcons)
		{
			// Starts the batch script without waiting, passing the PNG's absolute path in quotes
			// so spaces survive.
			System.Diagnostics.Process.Start(Directory.GetCurrentDirectory() + "/Tools/Scripts/resize_icon.bat", "\"" + Directory.GetCurrentDirectory() + "/" + filePath + "\"");
		}
	}

	private static void applyGamma(Texture2D image)
	{
		Color[] pixels = image.GetPixels();
		for (int i = 0; i < pixels.Length; i++)
		{
			// Raises each colour channel to the power 2.2, leaving alpha; for example 0.5 becomes
			// about 0.22.
			pixels[i] = new Color(Mathf.Pow(pixels[i].r, 2.2f), Mathf.Pow(pixels[i].g, 2.2f), Mathf.Pow(pixels[i].b, 2.2f), pixels[i].a);
		}

		image.SetPixels(pixels);
		image.Apply();
	}

	public void setCameraPerspective(int p)
	{
		// 0 selects perspective; any other value selects orthographic.
		if (p == 0)
		{
			imageCamera.orthographic = false;
		}
		else
		{
			imageCamera.orthographic = true;
		}
	}

	public void setTexts(string topLeft, string topRight, string bottomLeft, string bottomRight)
	{
		if (tmp_topLeft.text != topLeft)
		{
			tmp_topLeft.text = topLeft;
		}

		if (tmp_bottomRight.text != bottomRight)
		{
			tmp_bottomRight.text = bottomRight;
		}

		if (tmp_topRight.text != topRight)
		{
			tmp_topRight.text = topRight;
		}

		if (tmp_bottomLeft.text != bottomLeft)
		{
			tmp_bottomLeft.text = bottomLeft;
		}
	}

	public void setFont(TMP_FontAsset font)
	{
		tmp_topLeft.font = font;
		tmp_bottomRight.font = font;
		tmp_topRight.font = font;
		tmp_bottomLeft.font = font;
	}

	public string getTopLeftText()
	{
		return tmp_topLeft.text;
	}

	public string getBottomRightText()
	{
		return tmp_bottomRight.text;
	}

	public string getTopRightText()
	{
		return tmp_topRight.text;
	}

	public string getBottomLeftText()
	{
		return tmp_bottomLeft.text;
	}

	public void setCameraSize(float size)
	{
		imageCamera.orthographicSize = size;
	}

	public float getCameraSize()
	{
		return imageCamera.orthographicSize;
	}

	public void setCameraYPos(float ypos)
	{
		// position is a struct copy, so it is changed and assigned back.
		Vector3 position = imageCamera.transform.position;
		position.y = ypos;
		imageCamera.transform.position = position;
	}

	public float getCameraYPos()
	{
		return imageCamera.transform.position.y;
	}
}
