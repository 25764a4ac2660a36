/*
 * Chooses the active environment event from the active camera's position on each update and
 * cross-fades between events. At startup, events are instantiated hidden under the baseline
 * object: a default event, an altitude event, and one event for each biome template that names
 * one. Being inside terrain or near a building forces the default event; otherwise a change of
 * biome looks up that biome's event. A switch moves the old active event into a list of fading
 * events, and BlendTo drives them down to zero. The same update also refreshes a global sky
 * occlusion shader value and the distance to the terrain below, which events read.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class EnvironmentSystem : RENMETIX.SystemManager.System
{
	private EnvironmentEvent defaultEnvironmentEvent;
	private EnvironmentEvent altitudeEnvironmentEvent;
	private EnvironmentEvent activeEnvironmentEvent;
	/// <summary>
	/// Events still fading out; reactivating an event pulls it back out of this list.
	/// </summary>
	private List<EnvironmentEvent> previousEnvironmentEvents = new List<EnvironmentEvent>();
	/// <summary>
	/// Keyed by biome id; a biome without an entry falls back to the default event.
	/// </summary>
	private Dictionary<ulong, EnvironmentEvent> biomeEnvironmentEvents = new Dictionary<ulong, EnvironmentEvent>();

	private EnvironmentBaseline environmentBaseline;
	private BiomeTemplate currentBiome;

	public bool IsUnderwater { get; set; }
	public float VerticalDistanceToTerrain { get; set; }

	/// <summary>
	/// Fixed buffer for the non-allocating building overlap test; the code uses only whether any
	/// hit exists.
	/// </summary>
	private Collider[] nearBuildingsColliders;

	private int occlusionQueryLayerMask;
	private Vector3 lastOcclusionCameraPosition;
	/// <summary>
	/// Shared by all three occlusion raycasts, so each cast keeps at most 12 hits.
	/// </summary>
	private RaycastHit[] occlusionRaycastHits = new RaycastHit[12];

	/// <summary>
	/// Fixed directions on a sphere; each call tests one direction and stores its result, so the
	/// count of occluded directions covers the whole sphere every 128 calls.
	/// </summary>
	private Quaternion[] sphericalOcclusionRotations;
	private bool[] sphericalOcclusionTestResults;
	private int sphericalOcclusionTestIndex;
	/// <summary>
	/// Number of stored results that are true, kept up to date incrementally instead of being
	/// recounted.
	/// </summary>
	private int occlusionTestResultCount;
	private float occlusionSmoothDampVelocity;

	[DllImport("FoundryNative", EntryPoint = "chunkManager_getBiomeInArea")]
	public static extern ulong chunkManager_getBiomeInArea(int worldX, int worldY, int worldZ);

	public override void OnAddedToWorld()
	{
		this.occlusionQueryLayerMask = GlobalStaticCache.s_LayerMask_Terrain;
		this.nearBuildingsColliders = new Collider[32];
		var environmentBaselinePrefab = Resources.Load<EnvironmentBaseline>("EnvironmentEvent/EnvironmentBaseline");
		environmentBaseline = GameObject.Instantiate(environmentBaselinePrefab);
		environmentBaseline.name = "EnvironmentSystem";
		environmentBaseline.gameObject.SetActive(true);


		defaultEnvironmentEvent = instantiateTemplate(Resources.Load<EnvironmentEvent>("EnvironmentEvent/EE_Default"));
		altitudeEnvironmentEvent = instantiateTemplate(Resources.Load<EnvironmentEvent>("EnvironmentEvent/EE_AtAltitude"));

		foreach (var biome in RENMETIX.AssetManager.getAllAssetsOfType<BiomeTemplate>().Values)
		{
			if (biome.environmentEvent != null)
				biomeEnvironmentEvents[biome.id] = instantiateTemplate(biome.environmentEvent);
		}
	}

	private EnvironmentEvent instantiateTemplate(EnvironmentEvent environmentEventTemplate)
	{
		// Parents the instance under the baseline's effects transform at zero local offset and
		// starts it inactive until it is activated.
		var instance = GameObject.Instantiate(environmentEventTemplate, environmentBaseline.environmentEffects);
		instance.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
		instance.name = environmentEventTemplate.name;
		instance.gameObject.SetActive(false);
		return instance;
	}

	[EventHandler]
	private void handle(OnCameraIsUnderwaterChanged evt)
	{
		IsUnderwater = evt.isUnderwater;
		environmentBaseline.SetUnderwater(IsUnderwater);
	}

	/// <summary>
	/// Check position and trigger appropiate env event
	/// </summary>
	[EventHandler]
	void handle(OnUpdate _)
	{
		Camera cam = GameRoot.getActiveCamera();
		if (!cam) return;

		var pos = cam.transform.position;
		EnvironmentEvent eventToActivate = null;

		updateSkyOcclusion(pos);
		updateVerticalDistanceToTerrain(pos);

		isAtAltitude(pos);

		// Inside terrain, or within 6.5 units of a building: use the default event and clear the
		// current biome so that leaving triggers a fresh biome lookup.
		if (isInsideTerrain(pos) || isNearBuilding(pos, 6.5f))
		{
			if (activeEnvironmentEvent != defaultEnvironmentEvent)
				eventToActivate = defaultEnvironmentEvent;

			currentBiome = null;
		}
		else
		{
			var biome = getBiomeAt(pos);
			// Reacts only to biome changes; no biome, or a biome with no event entry, selects the
			// default event.
			if (biome != currentBiome)
			{
				currentBiome = biome;
				if (biome == null || !biomeEnvironmentEvents.TryGetValue(biome.id, out eventToActivate))
					eventToActivate = defaultEnvironmentEvent;
			}
		}

		if (eventToActivate)
			activateEnvironmentEvent(eventToActivate);

		if (activeEnvironmentEvent)
		{
			var delta = Time.deltaTime;
			var impact = activeEnvironmentEvent.BlendTo(delta, 1f);
			// Previous events fade by the same delta; one is dropped once fully faded.
			for (int i = 0; i < previousEnvironmentEvents.Count; ++i)
			{
				if (previousEnvironmentEvents[i].BlendTo(-delta, 1f - impact) <= 0f)
				{
					previousEnvironmentEvents.RemoveAt(i);
				}
			}
		}
	}

	protected void updateSkyOcclusion(Vector3 current_position)
	{
		if (GameRoot.getMainCamera() == null)
		{
			return;
		}

		if (sphericalOcclusionRotations == null)
		{
			// Fibonacci sphere: y is evenly spaced from 1 to -1 while theta steps by the golden
			// angle, spreading 128 directions nearly uniformly, from straight up at i 0 to
			// straight down at i 127.
			const int numTests = 128;
			sphericalOcclusionRotations = new Quaternion[numTests];
			sphericalOcclusionTestResults = new bool[numTests];

			var goldenAngle = Mathf.PI * (3.0f - Mathf.Sqrt(5f));

			for (int i = 0; i < numTests; i++)
			{
				float y = 1 - (i / (float)(numTests - 1)) * 2; // y goes from 1 to -1
				float radius = Mathf.Sqrt(1 - y * y); // radius at y
				float theta = i * goldenAngle;

				var x = Mathf.Cos(theta) * radius;
				var z = Mathf.Sin(theta) * radius;

				var forward = new Vector3(x, y, z);

				sphericalOcclusionRotations[i] = Quaternion.LookRotation(forward);
			}
		}

		// Advances one direction per call; the first call tests index 1 because the index starts
		// at 0.
		sphericalOcclusionTestIndex = (sphericalOcclusionTestIndex + 1) % sphericalOcclusionRotations.Length;
		var rayRotation = sphericalOcclusionRotations[sphericalOcclusionTestIndex];

		// Up to three casts run: along the sample direction, then upward from the first hit, then
		// along that hit's normal. A direction counts as occluded only if every cast in the chain
		// hits, and the 0.05 offset along each normal keeps the next cast from starting inside the
		// surface it just hit.
		int num = Physics.RaycastNonAlloc(current_position, rayRotation * Vector3.forward, occlusionRaycastHits, 750f, occlusionQueryLayerMask, QueryTriggerInteraction.Ignore);
		if (num > 0)
		{
			RaycastHit a = RaycastHelperSystem.SortedRaycastHit(occlusionRaycastHits, num);
			num = Physics.RaycastNonAlloc(a.point + 0.05f * a.normal, Vector3.up, occlusionRaycastHits, 750f, occlusionQueryLayerMask, QueryTriggerInteraction.Ignore);
			if (num > 0)
			{
				a = RaycastHelperSystem.SortedRaycastHit(occlusionRaycastHits, num);
				num = Physics.RaycastNonAlloc(a.point + 0.05f * a.normal, a.normal, occlusionRaycastHits, 750f, occlusionQueryLayerMask, QueryTriggerInteraction.Ignore);
			}
		}

		// Holds the previous result for this direction, and the count moves only when that result
		// flips.
		var resultChanged = sphericalOcclusionTestResults[sphericalOcclusionTestIndex];
		if (num > 0)
		{
			if (!resultChanged)
				occlusionTestResultCount++;
		}
		else if (resultChanged)
		{
			occlusionTestResultCount--;
		}
		sphericalOcclusionTestResults[sphericalOcclusionTestIndex] = num > 0;

		const float timeToBlend = 0.5f;
		// Example: 32 of 128 directions occluded gives a target of 0.25, approached by SmoothDamp
		// over roughly 0.1 seconds at no more than 0.5 per second.
		var occlusionTarget = occlusionTestResultCount / (1f * sphericalOcclusionRotations.Length);
		var globalSkyOcclusion = Mathf.SmoothDamp(Shader.GetGlobalFloat("_GlobalSkyOcclusionFactor"), occlusionTarget, ref occlusionSmoothDampVelocity, 0.1f, timeToBlend);

		Shader.SetGlobalFloat("_GlobalSkyOcclusionFactor", globalSkyOcclusion);
	}

	protected void activateEnvironmentEvent(EnvironmentEvent e)
	{
		// Taking e off the fading list keeps it from being faded out while it is active again.
		if (previousEnvironmentEvents.Contains(e))
		{
			previousEnvironmentEvents.Remove(e);
		}

		if (activeEnvironmentEvent != e && activeEnvironmentEvent)
		{
			// simply add the currently active ee to the previous ones. Only update() will remove them once they are no longer active.
			previousEnvironmentEvents.Add(activeEnvironmentEvent);
		}

		// ActivateEvent snapshots the current sky state, so the new blend starts from wherever the
		// previous event left it.
		if (activeEnvironmentEvent != e)
		{
			activeEnvironmentEvent = e;
			e.gameObject.SetActive(true);
			e.ActivateEvent();
		}

	}

	public float getReflectionProbeFarPlane()
	{
		return environmentBaseline.reflectionProbe.farClipPlane;
	}

	public Vector3 getReflectionProbePosition()
	{
		return environmentBaseline.reflectionProbe.transform.position;
	}

	public void toggleReflectionProbe()
	{
		environmentBaseline.reflectionProbe.enabled = !environmentBaseline.reflectionProbe.enabled;
	}

	private bool isNearBuilding(Vector3 pos, float radius)
	{
		int count = Physics.OverlapSphereNonAlloc(pos, radius, nearBuildingsColliders, GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize | GlobalStaticCache.s_LayerMask_BuildableObjectFullSize, QueryTriggerInteraction.Ignore);
		return count > 0;
	}

	private bool isInsideTerrain(Vector3 pos)
	{
		var top = pos;
		// Casts down from y 256.5 to the camera, so a terrain hit means the camera is below a
		// surface; the length clamps to 0 when the camera is above that height.
		top.y = 256.5f;
		var length = Mathf.Max(0f, top.y - pos.y);
		return Physics.Raycast(top, Vector3.down, length, GlobalStaticCache.s_LayerMask_Terrain, QueryTriggerInteraction.Ignore);
	}
	private void updateVerticalDistanceToTerrain(Vector3 pos)
	{
		// A miss reports the full 256 as the distance.
		var length = 256f;
		var didHit = Physics.Raycast(pos, Vector3.down, out RaycastHit raycastHit, length, GlobalStaticCache.s_LayerMask_Terrain, QueryTriggerInteraction.Ignore);
		VerticalDistanceToTerrain = didHit ? raycastHit.distance : length;
	}
	private bool isAtAltitude(Vector3 pos)
	{
		return pos.y > 200;
	}

	private BiomeTemplate getBiomeAt(Vector3 pos)
	{
		// The int casts truncate the coordinates toward zero before the native biome lookup.
		if (RENMETIX.AssetManager.tryGetAsset(chunkManager_getBiomeInArea((int)pos.x, (int)pos.y, (int)pos.z), out BiomeTemplate biome))
		{
			return biome;
		}
		return null;
	}
}
