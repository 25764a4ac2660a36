/*
 * Scene object for a monument base that exposes its modular-base manager through the interface
 * property; its init only forwards to the base class.
 */
using UnityEngine;


public class MonumentBaseGO : BuildableObjectGO, IHasModularEntityBaseManager
{
	public ModularEntityBaseManager _modularEntityBaseManager;
	public ModularEntityBaseManager ModularEntityBaseManager  => _modularEntityBaseManager;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
	}
}
