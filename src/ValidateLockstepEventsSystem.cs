using System;
using System.Collections.Generic;
using MessagePack;

using UnityEngine;

/*
 * This system validates that every lockstep event is part of the GameRoot.LockstepEvent union and has the MessagePackObject attribute.
 */
public class ValidateLockstepEventsSystem : RENMETIX.SystemManager.System
{
    public override void OnAddedToWorld()
    {
        validateLockstepEvents();
    }

    private void validateLockstepEvents()
    {
        // Find all union attributes.
        HashSet<Type> unionAttributesSubtypes = new HashSet<Type>();
        // Passing true makes GetCustomAttributes include inherited attributes. Each Union entry
        // gives one registered subtype.
        foreach (object customAttribute in typeof(GameRoot.LockstepEvent).GetCustomAttributes(true))
        {
            if (customAttribute.GetType() == typeof(UnionAttribute))
            {
                UnionAttribute unionAttribute = (UnionAttribute) customAttribute;
                unionAttributesSubtypes.Add(unionAttribute.SubType);

            }
        }

        // Find all lockstep events.
        HashSet<Type> lockstepEventTypes = new HashSet<Type>();
        // Only types in the assembly that declares LockstepEvent are scanned.
        foreach (Type type in typeof(GameRoot.LockstepEvent).Assembly.GetTypes())
        {
            if (typeof(GameRoot.LockstepEvent).IsAssignableFrom(type) && type != typeof(GameRoot.LockstepEvent))
            {
                lockstepEventTypes.Add(type);
            }
        }

        // Validate each one is represented in the union.
        foreach (Type type in lockstepEventTypes)
        {
            // An event that is missing from the union only logs an error and does not stop
            // startup.
            if (!unionAttributesSubtypes.Contains(type))
            {
                Debug.LogError(type.Name + " must be added to the GameRoot.LockstepEvent union.");
            }
        }

        // Validate we have the proper attributes.
        foreach (Type type in lockstepEventTypes)
        {
            // Passing false checks only attributes declared on the type itself, so each subclass
            // needs its own MessagePackObject.
            if (type.GetCustomAttributes(typeof(MessagePackObjectAttribute), false).Length <= 0)
            {
                Debug.LogError(type.Name + " must have the 'MessagePackObject' attribute.");
            }
        }
    }
}
