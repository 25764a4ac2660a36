// Stand-in for PolyFew (mesh simplification tool): the component that the prefab processing strips.
using UnityEngine;

namespace BrainFailProductions.PolyFew {
	public class PolyFew : MonoBehaviour {
	}
}
