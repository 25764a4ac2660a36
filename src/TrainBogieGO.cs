/*
 * Records a bogie object's index on its vehicle, set through init.
 */
using UnityEngine;

public class TrainBogieGO : MonoBehaviour
{
	public MeshRenderer dbgRenderer_glowBox;

	[HideInInspector]
	public int bogieIdx = -1;

	public void init(int bogieIdx) {
		this.bogieIdx = bogieIdx;
	}
}
