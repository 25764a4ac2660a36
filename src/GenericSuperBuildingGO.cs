/*
 * A buildable object type that adds nothing to BuildableObjectGO.
 */
using UnityEngine;


public class GenericSuperBuildingGO : BuildableObjectGO {
}
