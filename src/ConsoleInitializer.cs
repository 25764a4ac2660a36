/*
 * An empty Unity component with no fields or callbacks of its own.
 */
using UnityEngine;

public class ConsoleInitializer : MonoBehaviour {
}
