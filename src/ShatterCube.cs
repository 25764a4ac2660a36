/*
 * Plays a block-shatter effect made of several mesh pieces that are removed one at a time. A
 * pooled instance is prepared once by InitializePrefab, which records each piece's local pose and
 * parks it inactive. Spawn then places it, tints the particles and pieces from the terrain block
 * type and shows every piece. Update hands the pieces in order to the DecorationSystem at a
 * growing interval, and when none remain DestroyCube either resets the pooled instance for reuse
 * or destroys it.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// Spawned to visually differentiate the process
/// of placing or destroying a block.
/// </summary>
public class ShatterCube : MonoBehaviour
{
	public bool isLowShatterCube;
	public Rigidbody[] rigidbodiesArray;
	public MeshRenderer[] meshRenderers;
	public ParticleSystem shatterParticleSystem;

	GameObject[] gameObjects;

	MaterialPropertyBlock materialPropertyBlock;
	DecorationDestructionEvent[] destructionEvents;
		
	/// <summary>
	/// Local pose of each mesh renderer, indexed like meshRenderers, captured so DestroyCube can
	/// put pooled pieces back where they started.
	/// </summary>
	public subInitialState[] initialState;
	public class subInitialState {
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
		public subInitialState(Vector3 p, Quaternion r, Vector3 s) {position = p; rotation = r; scale = s;}
	};
	
	/// <summary>
	/// Seconds between removing one piece and the next; Update lengthens it after every removal.
	/// </summary>
	float despawnTime = 0.01f;
	
	float timer = 0;
	int hideIdx = 0;

	int settingSpeed;

	public bool pooled {get;set;}

	public void Awake() {
		destructionEvents = new DecorationDestructionEvent[meshRenderers.Length];
	}

	public void InitializePrefab(Transform container) {
		pooled = true;
		// The null check makes repeat calls only reparent and hide the object instead of
		// recapturing poses that may have moved since.
		if (initialState == null) {
			materialPropertyBlock = new MaterialPropertyBlock();

			int meshCount = meshRenderers.Length;
			initialState = new subInitialState[meshCount];
			gameObjects = new GameObject[meshCount];
			for (int i = 0; i < meshCount; ++i) {
				Transform t = meshRenderers[i].transform;
				initialState[i] = new subInitialState(t.localPosition,
					t.localRotation, t.localScale);
				gameObjects[i] = meshRenderers[i].gameObject;
			}
		}
		gameObject.transform.SetParent(container);
		gameObject.SetActive(false);
	}

	private void InitializeMaterialOffsets() {
		int meshCount = meshRenderers.Length;
		for (int i = 0; i < meshCount; ++i) {
			MeshRenderer meshRenderer = meshRenderers[i];
			materialPropertyBlock.SetVector("_DebrisOffset", meshRenderer.transform.position);
			materialPropertyBlock.SetMatrix("_InitialObjectWorldMatrix", meshRenderer.localToWorldMatrix);
			materialPropertyBlock.SetColor(GlobalStaticCache.s_ShaderProperty_Color, Color.clear);
			meshRenderer.SetPropertyBlock(materialPropertyBlock);
		}
	}

	public void Spawn(Vector3 position, TerrainBlockType terrainBlockType, float despawn_time) {
		despawnTime = despawn_time;
		transform.position = position;
		timer = 0;
		hideIdx = 0;

		Color terrainBlockTypeColor = terrainBlockType.shatterColor;
		if (shatterParticleSystem)
		{
			var particleMain = shatterParticleSystem.main;
			Color.RGBToHSV(terrainBlockTypeColor, out float h, out float s, out float v);
			// Keeps the block color's hue but forces saturation 0.1 and value 1, giving a
			// near-white particle tint of that hue.
			particleMain.startColor = Color.HSVToRGB(h, 0.1f, 1f);
		}

		// initialize per instance data to make shattercube look like the terrain block
		if (materialPropertyBlock == null) {
			// Instances that never went through InitializePrefab arrive here without a property
			// block.
			materialPropertyBlock = new MaterialPropertyBlock();
		}
		InitializeMaterialOffsets();
		Color inactiveColor = Color.clear;
		foreach (var meshRenderer in meshRenderers) {
			// Reads back the block written by InitializeMaterialOffsets so the offset and matrix
			// survive while the color and textures are added.
			if (meshRenderer.HasPropertyBlock()) {
				meshRenderer.GetPropertyBlock(materialPropertyBlock);
			}
			materialPropertyBlock.SetColor(GlobalStaticCache.s_ShaderProperty_Color, inactiveColor);
			materialPropertyBlock.SetTexture(GlobalStaticCache.s_ShaderProperty_txA_albedo, ResourceDB.getTxArrayAlbedo().getTextureArray());
			materialPropertyBlock.SetVector(GlobalStaticCache.s_ShaderProperty_TextureIndices, new Vector4(terrainBlockType.txArrayIdx_default + 0.5f, terrainBlockType.txArrayIdx_side + 0.5f, terrainBlockType.txArrayIdx_bottom + 0.5f, 0));
			meshRenderer.SetPropertyBlock(materialPropertyBlock);
		}

		// Only pooled instances have this cache; it reactivates any piece left inactive by a
		// previous run.
		if (gameObjects != null) {
			foreach (var gameObject in gameObjects) {
				if (gameObject.activeSelf == false) {
					gameObject.SetActive(true);
				}
			}
		}

		gameObject.SetActive(true);
	}

	public void addExplosionForce(float force, Vector3 pos, float radius) {
		// Unpooled pieces copy their transform positions into their rigidbodies first, so the
		// force acts from where the pieces currently are.
		if (!pooled) {
			foreach (Rigidbody rb in rigidbodiesArray){
				rb.position = rb.transform.position;
			}
		}
		foreach (Rigidbody rb in rigidbodiesArray){
			rb.AddExplosionForce(force, pos, radius);
		}
	}

	public void Update()
	{
		timer += Time.deltaTime;
		// A loop rather than a single check lets a long frame remove several pieces; a null entry
		// or running past the end finishes the effect.
		while(timer >= despawnTime) {
			if (hideIdx >= meshRenderers.Length || meshRenderers[hideIdx] == null) {
				DestroyCube();
				break;
			} else {
				GameRoot.World.Systems.Get<DecorationSystem>().OnDestroy(meshRenderers[hideIdx].transform, true);
				hideIdx++;
			}
			timer -= despawnTime;
			//A progressively increasing decay rate to trick the viewer's eyes.
			if (!isLowShatterCube)
			{
				// With despawnTime starting at 0.01 and settingSpeed 0, pieces go after 0.01,
				// 0.0115, 0.013 s and so on; a value other than 0, 1 or 2 leaves the interval
				// unchanged.
				switch (settingSpeed)
				{
					case 0:
						despawnTime += 0.0015f;
						break;
					case 1:
						despawnTime += 0.001f;
						break;
					case 2:
						despawnTime += 0.0005f;
						break;
				}
			}
			else
			{
				// Low shatter cubes instead add 0.2 to 0.5 s per piece, so they thin out far more
				// slowly.
				despawnTime += UnityEngine.Random.Range(0.2f, 0.5f);
			}
		}
	}

	void DestroyCube() {
		if (pooled) {
			// Returning here leaves the timer unconsumed, so Update calls this again each frame
			// until the particles are gone.
			if (shatterParticleSystem && shatterParticleSystem.particleCount > 0) return;
			gameObject.SetActive(false);
			foreach (Rigidbody rb in rigidbodiesArray) {
				rb.velocity = Vector3.zero;
				rb.angularVelocity = Vector3.zero;
			}
			int meshCount = meshRenderers.Length;
			for (int i = 0; i < meshCount; ++i) {
				Transform t = meshRenderers[i].transform;
				subInitialState init = initialState[i];
				t.localPosition = init.position;
				t.localRotation = init.rotation;
				t.localScale = init.scale;
				Collider collider = t.GetComponent<Collider>();
				if (collider) {
					collider.enabled = true;
				}
			}
			return;
		}

		Destroy(gameObject);
	}
}
