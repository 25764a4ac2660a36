/*
 * A template asset that only tags a group of buildable objects with a ConversionGroupType and
 * hashes identifiers with the "bocg_" prefix.
 */
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBuildableObjectConversionGroup", menuName = "FOUNDRY/BuildableObjectConversionGroup")]
public class BuildableObjectConversionGroup : FoundryTemplate
{
    public const string idHash_prefix = "bocg_";

    public enum ConversionGroupType { Generic, ConveyorBelts, FreightElevators, Producers, AutoProducers, Escalators }

    public ConversionGroupType groupType;

    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }
}
