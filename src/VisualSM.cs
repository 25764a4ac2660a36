/*
 * Describes a set of visual states as the product of named properties, each with a value count,
 * and keeps one rendering prototype per combination. Setup runs in order: AddProperty for each
 * property, then the ForEveryState overload matching the property count, whose callback snapshots
 * a GameObject into each state's PrototypeTemplate. Later, onGameEnter turns every template into a
 * Prototype through the RenderingSystem and GetPrototype looks states up; OnGameExit clears those
 * prototypes but keeps the templates. All states live in flat arrays indexed with property 0
 * varying fastest. Validation helpers only log errors and let execution continue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ComputeRendering;
using System.Diagnostics.CodeAnalysis;
public class VisualSM
{
    /// <summary>
    /// Only stores the flag; VisualSMProcessor reads destroyMeshFilters to decide whether
    /// MeshFilters go along with removed MeshRenderers.
    /// </summary>
    public VisualSM(bool destroyMeshFilters = true)
    {
        this.destroyMeshFilters = destroyMeshFilters;
    }
    /// <summary>
    /// A duplicate name is logged but still appended, so the property count and matrix size grow
    /// anyway. Returns this for chaining.
    /// </summary>
    public VisualSM AddProperty(string name, int valueCount)
    {
        foreach (var prop in properties)
        {
            if (prop.name == name)
            {
                Debug.LogError("StateMachine already has property named " + name + ".");
            }
        }

        properties.Add(new Property{
            name = name,
            valueCount = valueCount,
        });
        return this;
    }

    /// <summary>
    /// Allocates both arrays at the size of the full state product, then calls back once per value
    /// of property 0; the callback is expected to fill that state with CreateGameObjectSnapshot.
    /// </summary>
    public VisualSM ForEveryState(Action<VisualSM, int> callback)
    {
        ValidateCallbackArgumentCount(1);
        CheckIfAlreadyInitialized();

        int count = CalculatePrototypeMatrixCount();
        prototypeTemplateMatrix = new PrototypeTemplate[count];
        prototypeMatrix = new Prototype[count];

        int property0Count = properties[0].valueCount;
        for (int i = 0; i < property0Count; ++i) {
            callback(this, i);
        }
        return this;
    }

    public VisualSM ForEveryState(Action<VisualSM, int, int> callback)
    {
        ValidateCallbackArgumentCount(2);
        CheckIfAlreadyInitialized();

        int count = CalculatePrototypeMatrixCount();
        prototypeTemplateMatrix = new PrototypeTemplate[count];
        prototypeMatrix = new Prototype[count];

        int property1Count = properties[1].valueCount;
        int property0Count = properties[0].valueCount;
        // Property 0 is the inner loop, matching the index formula in CreateGameObjectSnapshot and
        // GetPrototype, so states are visited in flat index order 0, 1, 2 and so on.
        for (int i1 = 0; i1 < property1Count; ++i1) {
            for (int i0 = 0; i0 < property0Count; ++i0) {
                callback(this, i0, i1);
            }
        }
        return this;
    }

    public VisualSM ForEveryState(Action<VisualSM, int, int, int> callback)
    {
        ValidateCallbackArgumentCount(3);
        CheckIfAlreadyInitialized();

        int count = CalculatePrototypeMatrixCount();
        prototypeTemplateMatrix = new PrototypeTemplate[count];
        prototypeMatrix = new Prototype[count];

        int property2Count = properties[2].valueCount;
        int property1Count = properties[1].valueCount;
        int property0Count = properties[0].valueCount;
        for (int i2 = 0; i2 < property2Count; ++i2) {
            for (int i1 = 0; i1 < property1Count; ++i1) {
                for (int i0 = 0; i0 < property0Count; ++i0) {
                    callback(this, i0, i1, i2);
                }
            }
        }
        return this;
    }

    public void CreateGameObjectSnapshot(int propertyValue0, GameObject go)
    {
        ValidateCreateStateArguments(1);
        ValidatePropertyRange(0, propertyValue0);

        int snapshotIndex = propertyValue0;

        // The transform is reset to identity before the template is built and restored afterwards,
        // so the snapshot is taken in the object's own local space and the GameObject ends up
        // unchanged.
        Transform t = go.transform;
        Vector3 localPosition = t.localPosition;
        Quaternion localRotation = t.localRotation;
        Vector3 localScale = t.localScale;

        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;

        prototypeTemplateMatrix[snapshotIndex] = new PrototypeTemplate(go, FoundryMaterialHasher.GetInstance());

        t.localPosition = localPosition;
        t.localRotation = localRotation;
        t.localScale = localScale;
    }

    public void createGameObjectSnapshot(int propertyValue0, int propertyValue1, GameObject go)
    {
        ValidateCreateStateArguments(2);
        ValidatePropertyRange(0, propertyValue0);
        ValidatePropertyRange(1, propertyValue1);

        // Example: with value counts 3 and 4, state (2, 3) maps to 2 + 3 * 3 = 11, the last of 12
        // slots.
        int snapshotIndex = propertyValue0 + propertyValue1 * properties[0].valueCount;

        Transform t = go.transform;
        Vector3 localPosition = t.localPosition;
        Quaternion localRotation = t.localRotation;
        Vector3 localScale = t.localScale;

        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;

        prototypeTemplateMatrix[snapshotIndex] = new PrototypeTemplate(go, FoundryMaterialHasher.GetInstance());

        t.localPosition = localPosition;
        t.localRotation = localRotation;
        t.localScale = localScale;
    }

    public void CreateGameObjectSnapshot(int propertyValue0, int propertyValue1, int propertyValue2, GameObject go)
    {
        ValidateCreateStateArguments(3);
        ValidatePropertyRange(0, propertyValue0);
        ValidatePropertyRange(1, propertyValue1);
        ValidatePropertyRange(2, propertyValue2);

        // Example: with value counts 2, 3 and 4, state (1, 2, 3) maps to 1 + 2 * 2 + 3 * 3 * 2 =
        // 23, the last of 24 slots.
        int snapshotIndex = propertyValue0 + propertyValue1 * properties[0].valueCount + propertyValue2 * properties[1].valueCount * properties[0].valueCount;

        Transform t = go.transform;
        Vector3 localPosition = t.localPosition;
        Quaternion localRotation = t.localRotation;
        Vector3 localScale = t.localScale;

        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;

        prototypeTemplateMatrix[snapshotIndex] = new PrototypeTemplate(go, FoundryMaterialHasher.GetInstance());

        t.localPosition = localPosition;
        t.localRotation = localRotation;
        t.localScale = localScale;
    }

    /// <summary>
    /// Returns null until onGameEnter has built the prototypes, and again after OnGameExit.
    /// </summary>
    public Prototype GetPrototype(int propertyValue0)
    {
        ValidatePropertyRange(0, propertyValue0);

        int stateIndex = propertyValue0;
        return prototypeMatrix[stateIndex];
    }

    public Prototype GetPrototype(int propertyValue0, int propertyValue1)
    {
        ValidatePropertyRange(0, propertyValue0);
        ValidatePropertyRange(1, propertyValue1);

        int stateIndex = propertyValue0 + propertyValue1 * properties[0].valueCount;
        return prototypeMatrix[stateIndex];
    }

    public Prototype GetPrototype(int propertyValue0, int propertyValue1, int propertyValue2)
    {
        ValidatePropertyRange(0, propertyValue0);
        ValidatePropertyRange(1, propertyValue1);
        ValidatePropertyRange(2, propertyValue2);

        int stateIndex = propertyValue0 + propertyValue1 * properties[0].valueCount + propertyValue2 * properties[1].valueCount * properties[0].valueCount;
        return prototypeMatrix[stateIndex];
    }

    public Property GetProperty(int propertyIdx)
    {
        return properties[propertyIdx];
    }

    public int GetPropertyCount()
    {
        return properties.Count;
    }

    public bool destroyMeshFilters { get; private set; }

    /// <summary>
    /// Product of all value counts: no properties gives 1, and any property with zero values gives
    /// 0.
    /// </summary>
    int CalculatePrototypeMatrixCount()
    {
        int count = 1;
        foreach (var prop in properties)
        {
            count *= prop.valueCount;
        }
        return count;
    }

    void CheckIfAlreadyInitialized()
    {
        // prototypeMatrix is assigned by ForEveryState, so a second ForEveryState call on the same
        // instance triggers this message.
        if (prototypeMatrix != null)
        {
            Debug.LogError("Initialized states can only be called once per state machine.");
        }
    }

    void ValidateCallbackArgumentCount(int argumentCount)
    {
        if (argumentCount != properties.Count)
        {
            Debug.LogError(string.Format("InitializeStates callback is using {0} parameters but it should have {1}.", argumentCount, properties.Count));
        }
    }

    void ValidateCreateStateArguments(int argumentCount)
    {
        if (argumentCount != properties.Count)
        {
            Debug.LogError(string.Format("createState called with {0} parameters but it should be using {1}.", argumentCount, properties.Count));
        }
    }

    void ValidatePropertyRange(int propertyIdx, int propertyValue)
    {
        Property property = properties[propertyIdx];
        // Out-of-range values are only logged; the array index that follows can still throw.
        if (propertyValue < 0 || propertyValue >= property.valueCount)
        {
            Debug.LogError(string.Format("Property value {0} out of range when attempting to set property {1}. valueCount = {2}", propertyValue, property.name, property.valueCount));
        }
    }

    /// <summary>
    /// Must run after ForEveryState, since both arrays are read here; each template becomes a
    /// Prototype in the given context at the same index.
    /// </summary>
    public void onGameEnter(RenderingSystem renderingSystem, RenderContext context)
    {
        int additionalEntryCount = prototypeTemplateMatrix.Length;

        for (int i = 0; i < additionalEntryCount; ++i) {
            prototypeMatrix[i] = renderingSystem.CreatePrototype(prototypeTemplateMatrix[i], context);
        }
    }

    public void OnGameExit()
    {
        int additionalEntryCount = prototypeTemplateMatrix.Length;
        for (int i = 0; i < additionalEntryCount; ++i) {
            // Only the prototypes are dropped; the templates stay, so a later onGameEnter can
            // rebuild them.
            prototypeMatrix[i] = null;
        }
    }

    /// <summary>
    /// Name and number of values of one state dimension; valueCount sets that dimension's stride in
    /// the flat index.
    /// </summary>
    public sealed class Property
    {
        [DoNotLocalize]
        public string name;
        public int valueCount;
    }

    /// <summary>
    /// Order matters: property i is the i-th index argument of every ForEveryState,
    /// CreateGameObjectSnapshot and GetPrototype overload.
    /// </summary>
    List<Property> properties = new List<Property>();
    PrototypeTemplate[] prototypeTemplateMatrix;
    Prototype[] prototypeMatrix;
}
