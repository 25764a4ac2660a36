// Stand-in for Polyverse Skies (skybox shader controller): the component the sky manager links to.
using UnityEngine;

public class PolyverseSkies : MonoBehaviour {
}
