/*
 * Empty MonoBehaviour that carries no data or behavior of its own.
 */
using UnityEngine;

public class EditorTrackingComponent : MonoBehaviour {
}
