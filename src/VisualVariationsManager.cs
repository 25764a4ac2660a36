/*
 * Holds only a private dictionary from GameObject to VisualVariationsTemplate.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class VisualVariationsManager
{
    Dictionary<GameObject, VisualVariationsTemplate> templates = new Dictionary<GameObject, VisualVariationsTemplate>();
}
