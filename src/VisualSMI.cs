/*
 * Tracks one object's current visual state on a shared VisualSM and keeps at most one instance
 * registered on that state's Prototype. SetState overloads resolve a Prototype through
 * VisualSM.GetPrototype and hand it to InternalSetState, which unregisters the old instance and
 * registers a new one only while the object is marked active and the prototype exists. The
 * transform matrix and one instanced Vector4 parameter are remembered so they are pushed at once
 * when registered and reapplied on every re-registration.
 */
using UnityEngine;
using RENMETIX;
using ComputeRendering;

public class VisualSMI
{
    public VisualSMI(VisualSM stateMachine, bool isGameObjectActive, Matrix4x4 matrix)
    {
        this.stateMachine = stateMachine;
        this.isGameObjectActive = isGameObjectActive;
        this.matrix = matrix;
    }

    public int GetPropertyValueCount(int propertyIdx)
    {
        return stateMachine.GetProperty(propertyIdx).valueCount;
    }

    public void SetState(int propertyValue0)
    {
        // A count mismatch is only logged; the lookup still runs with the given values.
        ValidateSetStateParameterCount(1);
        InternalSetState(stateMachine.GetPrototype(propertyValue0));
    }

    public void SetState(int propertyValue0, int propertyValue1)
    {
        ValidateSetStateParameterCount(2);
        InternalSetState(stateMachine.GetPrototype(propertyValue0, propertyValue1));
    }

    public void SetState(int propertyValue0, int propertyValue1, int propertyValue2)
    {
        ValidateSetStateParameterCount(3);
        InternalSetState(stateMachine.GetPrototype(propertyValue0, propertyValue1, propertyValue2));
    }

    public void SetMatrix(Matrix4x4 matrix)
    {
        this.matrix = matrix;
        // Without a registered instance the matrix is just stored; the next registration in
        // InternalSetState uses it.
        if (statePrototypeInstanceId != Prototype.INVALID_INSTANCE_ID)
        {
            statePrototype.UpdateInstanceTransform(statePrototypeInstanceId, matrix);
        }
    }

    public void SetInstancedVector4(HashId parameterId, Vector4 parameter)
    {
        this.parameterId = parameterId;
        this.parameter = parameter;
        // Clearing parameterMaterial makes later re-registrations use the overload without a
        // material.
        parameterMaterial = null;
        if (statePrototypeInstanceId != Prototype.INVALID_INSTANCE_ID)
        {
            statePrototype.SetInstancedVector4(statePrototypeInstanceId, parameterId, parameter);
        }
    }

    void InternalSetState(Prototype prototype)
    {
        // Skips work when the prototype is unchanged and registration already matches the active
        // flag, for example an inactive object that is not registered, or an active one already
        // registered on this prototype.
        if (prototype == statePrototype && isGameObjectActive == (statePrototypeInstanceId != Prototype.INVALID_INSTANCE_ID))
        {
            // No change.
            return;
        }

        if (statePrototypeInstanceId != Prototype.INVALID_INSTANCE_ID)
        {
            // The old instance is always removed before switching, so one VisualSMI never holds
            // two registrations.
            statePrototype.UnregisterInstance(statePrototypeInstanceId);
            statePrototypeInstanceId = Prototype.INVALID_INSTANCE_ID;
        }

        statePrototype = prototype;

        // A null prototype, as GetPrototype returns before onGameEnter, leaves the object
        // unregistered but still records it as the current state.
        if (isGameObjectActive && statePrototype != null)
        {
            statePrototypeInstanceId = statePrototype.RegisterInstance(matrix);

            // The parameter is replayed because a freshly registered instance does not inherit the
            // value set on the previous one.
            if (parameterId.IsValid())
            {
                if (parameterMaterial != null)
                {
                    statePrototype.SetInstancedVector4(statePrototypeInstanceId, parameterMaterial, parameterId, parameter);
                }
                else
                {
                    statePrototype.SetInstancedVector4(statePrototypeInstanceId, parameterId, parameter);
                }
            }
        }
    }

    public void SetIsGameObjectActive(bool isEnabled)
    {
        isGameObjectActive = isEnabled;
        // Reuses the current prototype so registration follows the flag: deactivating unregisters,
        // and reactivating registers again with the stored matrix and parameter.
        InternalSetState(statePrototype);
    }

    void ValidateSetStateParameterCount(int paramaterCount)
    {
        if (paramaterCount != stateMachine.GetPropertyCount())
        {
            Debug.LogError(string.Format("Invalid call to set state. State machine has {0} properties but setState was called with only {1} parameters.", stateMachine.GetPropertyCount(), paramaterCount));
        }
    }

    bool isGameObjectActive;
    Prototype statePrototype;
    /// <summary>
    /// Holds INVALID_INSTANCE_ID whenever nothing is registered; SetMatrix, SetInstancedVector4 and
    /// InternalSetState test it before pushing updates.
    /// </summary>
    ulong statePrototypeInstanceId = Prototype.INVALID_INSTANCE_ID;
    VisualSM stateMachine;
    Matrix4x4 matrix;
    Material parameterMaterial;
    HashId parameterId;
    Vector4 parameter;
}
