/*
 * Event carrying the list of liquid active regions to preprocess.
 */
using System.Collections.Generic;
using UnityEngine;

public struct OnPreprocessLiquidActiveRegions : IEvent
{
    public List<ActiveRegion> activeRegions;
}
