/*
 * Empty MonoBehaviour with no fields or methods; only the component type exists.
 */
using UnityEngine;

public class CuriosityLocator : MonoBehaviour
{
}
