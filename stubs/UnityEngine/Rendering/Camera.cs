// Stand-in for the engine's Camera: nothing is drawn; its settings, command buffers and the projection arithmetic are real.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public enum MonoOrStereoscopicEye { Left, Right, Mono }

		public delegate void CameraCallback(Camera cam);

		public static CameraCallback onPreCull;
		public static CameraCallback onPreRender;
		public static CameraCallback onPostRender;

		static readonly List<Camera> cameras = new List<Camera>();

		// The enabled camera tagged MainCamera, or null where there is none.
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => c == null);
				foreach (Camera c in cameras)
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		// The camera that is rendering now: only while Render runs.
		public static Camera current { get; private set; }

		readonly Dictionary<CameraEvent, List<CommandBuffer>> commandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
		Matrix4x4? customProjection;

		public Camera()
		{
			cameras.Add(this);
		}

		[field: SerializeField] public float fieldOfView { get; set; } = 60f;
		[field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
		[field: SerializeField] public float farClipPlane { get; set; } = 1000f;
		[field: SerializeField] public bool orthographic { get; set; }
		[field: SerializeField] public float orthographicSize { get; set; } = 5f;
		[field: SerializeField] public int cullingMask { get; set; } = -1;
		[field: SerializeField] public RenderTexture targetTexture { get; set; }
		[field: SerializeField] public bool allowDynamicResolution { get; set; }
		[field: SerializeField] public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		/// <summary>
		/// Always Mono in this stub; Unity gives Left or Right while a stereo camera renders each
		/// eye.
		/// </summary>
		public MonoOrStereoscopicEye stereoActiveEye => MonoOrStereoscopicEye.Mono;

		public int pixelWidth => targetTexture != null ? (int)(targetTexture.width * rect.width) : (int)(Screen.width * rect.width);
		public int pixelHeight => targetTexture != null ? (int)(targetTexture.height * rect.height) : (int)(Screen.height * rect.height);
		Rect pixelRect => new Rect(rect.x * (pixelWidth / Math.Max(rect.width, 1e-6f)), rect.y * (pixelHeight / Math.Max(rect.height, 1e-6f)), pixelWidth, pixelHeight);
		public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

		public Matrix4x4 projectionMatrix
		{
			get => customProjection ?? (orthographic
				? Ortho(orthographicSize * aspect, orthographicSize, nearClipPlane, farClipPlane)
				: Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane));
			set => customProjection = value;
		}


		// A symmetric orthographic projection, in the engine's clip space (z from -1 at near to 1 at far).
		static Matrix4x4 Ortho(float halfWidth, float halfHeight, float near, float far)
		{
			Matrix4x4 m = Matrix4x4.identity;
			m[0, 0] = 1f / halfWidth;
			m[1, 1] = 1f / halfHeight;
			m[2, 2] = -2f / (far - near);
			m[2, 3] = -(far + near) / (far - near);
			return m;
		}

		// The view space looks down -z, as the engine's does.
		public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix;

		public static float VerticalToHorizontalFieldOfView(float verticalFieldOfView, float aspectRatio)
			=> 2f * (float)Math.Atan(Math.Tan(verticalFieldOfView * Math.PI / 360.0) * aspectRatio) * (180f / (float)Math.PI);

		public static float HorizontalToVerticalFieldOfView(float horizontalFieldOfView, float aspectRatio)
			=> 2f * (float)Math.Atan(Math.Tan(horizontalFieldOfView * Math.PI / 360.0) / aspectRatio) * (180f / (float)Math.PI);

		Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w == 0f ? 1f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}

		Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverse = (projectionMatrix * worldToCameraMatrix).inverse;
			Vector3 near = inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, -1f));
			Vector3 far = inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, 1f));
			Vector3 dir = (far - near).normalized;
			Vector3 forward = transform.forward;
			float along = Vector3.Dot(dir, forward);
			Vector3 origin = transform.position;
			float t = along == 0f ? 0f : (position.z - Vector3.Dot(near - origin, forward)) / along;
			return near + dir * t;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3((position.x - pixelRect.x) / Math.Max(pixelWidth, 1), (position.y - pixelRect.y) / Math.Max(pixelHeight, 1), position.z);
		Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth + pixelRect.x, position.y * pixelHeight + pixelRect.y, position.z);
		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, (far - near).normalized);
		}


		// The four corners of the view rectangle at a distance along the view axis, in view space.
		public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
		{
			// The eye argument is ignored here; Unity uses that eye's stereo projection when the
			// camera renders in stereo.
			float halfHeight = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float halfWidth = halfHeight * aspect;
			float x0 = (viewport.x * 2f - 1f) * halfWidth, x1 = ((viewport.x + viewport.width) * 2f - 1f) * halfWidth;
			float y0 = (viewport.y * 2f - 1f) * halfHeight, y1 = ((viewport.y + viewport.height) * 2f - 1f) * halfHeight;
			outCorners[0] = new Vector3(x0, y0, z);
			outCorners[1] = new Vector3(x0, y1, z);
			outCorners[2] = new Vector3(x1, y1, z);
			outCorners[3] = new Vector3(x1, y0, z);
		}

		/// <summary>
		/// Buffers are only stored here, and Render never runs them; Unity executes each one at its
		/// event whenever the camera renders.
		/// </summary>
		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			if (!commandBuffers.TryGetValue(evt, out var list))
				commandBuffers[evt] = list = new List<CommandBuffer>();
			list.Add(buffer);
		}

		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			if (commandBuffers.TryGetValue(evt, out var list))
				list.Remove(buffer);
		}


		// Draws nothing, but runs the camera callbacks as a render does.
		public void Render()
		{
			Camera previous = current;
			current = this;
			try
			{
				onPreCull?.Invoke(this);
				onPreRender?.Invoke(this);
				onPostRender?.Invoke(this);
			}
			finally
			{
				current = previous;
			}
		}

	}
}
