/*
 * An auto producer view that also exposes a fluid box manager.
 */
using CubeInterOp;
using UnityEngine;

public class AutoProducerWithFBMGO : AutoProducerGO, IHasFluidBoxManager
{
	public FluidBoxManager _fluidBoxManager;

	public FluidBoxManager FluidBoxManager => _fluidBoxManager;
}
