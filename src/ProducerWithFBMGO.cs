/*
 * A producer that also exposes a fluid box manager through IHasFluidBoxManager.
 */
using UnityEngine;

public class ProducerWithFBMGO : ProducerGO, IHasFluidBoxManager {
    public FluidBoxManager _fluidBoxManager;

    public FluidBoxManager FluidBoxManager => _fluidBoxManager;
}
