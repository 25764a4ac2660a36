/*
 * Collects 2D textures that share width, height and format, gives each a slot index, and then
 * builds a mipmapped Texture2DArray from them. addTexture checks each texture against the first
 * one and reuses the slot of a texture already added, unless unique placement is forced. finalize
 * must come after all adds, because it sizes the array by the current count and copies each
 * entry's mip levels into its slot on the GPU.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Rendering;

public class TextureArrayBuilder {
	struct Entry {
		public Texture2D texture;
		public int slot;
	}
	List<Entry> textures = new List<Entry>();
	Dictionary<Texture2D, int> textureMapping = new Dictionary<Texture2D, int>();
	Texture2D firstTexture;
	Texture2DArray textureArray;

	public int addTexture(Texture2D texture, bool forceUniquePlacement = false) {
		if (texture == null) {
			throw new Exception("Texture is null!");
		}
		if (firstTexture == null) {
			firstTexture = texture;
		} else {
			if (texture.width != firstTexture.width) {
				throw new Exception(string.Format("Texture width mismatch: {0} != {1} between {2} and {3}", firstTexture.width, texture.width, firstTexture.name, texture.name));
			}
			if (texture.height != firstTexture.height) {
				throw new Exception(string.Format("Texture height mismatch: {0} != {1} between {2} and {3}", firstTexture.height, texture.height, firstTexture.name, texture.name));
			}
			if (texture.format != firstTexture.format) {
				throw new Exception(string.Format("Texture format mismatch: {0} != {1} between {2} and {3}", firstTexture.format, texture.format, firstTexture.name, texture.name));
			}
		}
		int index;
		// A forced add gives an already-seen texture a new slot and repoints the mapping to it.
		// For example, adding A and then A forced gives slots 0 and 1, and a later plain add of A
		// returns 1.
		if (forceUniquePlacement || !textureMapping.TryGetValue(texture, out index)) {
			index = textures.Count;
			textures.Add(new Entry { texture = texture, slot = index, });
			textureMapping[texture] = index;
		}
		return index;
	}

	public int getTextureCount() {
		return textures.Count;
	}

	public void copyTextureIntoSlot(Texture2D texture, int slot) {
		// Every slot uses the first texture's mip count for its copy loop.
		var mipSlices = firstTexture.mipmapCount;
		for (var m = 0; m < mipSlices; m++) {
			// Copies mip m of the source's only element into array element slot at the same mip
			// level.
			Graphics.CopyTexture(texture, 0, m, textureArray, slot, m);
		}
	}
	public void finalize() {
		if (firstTexture == null) {
			throw new Exception("Texture array is empty!");
		}
		textureArray = new Texture2DArray(firstTexture.width, firstTexture.height, textures.Count, firstTexture.graphicsFormat, TextureCreationFlags.MipChain, firstTexture.mipmapCount);
		textureArray.anisoLevel = 16;
		textureArray.filterMode = FilterMode.Trilinear;
		textureArray.wrapMode = TextureWrapMode.Repeat;
		// makeNoLongerReadable is true, so the empty array is uploaded and its CPU copy is
		// released; slot contents come only from the GPU copies that follow.
		textureArray.Apply(false, true);
		foreach (var entry in textures) {
			copyTextureIntoSlot(entry.texture, entry.slot);
		}
	}

	public Texture2DArray getTextureArray() {
		return textureArray;
	}
}
