/*
 * Routes lifecycle events of buildable entities to events typed by component. A
 * BuildableObjectTemplateEventDispatcher is built per template and keeps one
 * BuildableEntityEventDispatcher<T> for each requested component type that the template's prefab
 * has; each of its Trigger methods forwards the same call to all of them. A typed dispatcher looks
 * up its six event dispatchers once and raises OnEntitySpawned<T> and the other events with the
 * matching component.
 */
using System;
using System.Collections.Generic;
using AOT;
using UnityEngine;

internal sealed class BuildableObjectTemplateEventDispatcher
{
    /// <summary>
    /// Holds only dispatchers for component types found on the template prefab; when none match it
    /// is empty and every Trigger call does nothing.
    /// </summary>
    IBuildableEntityEventDispatcher[] eventDispatchers;

    public BuildableObjectTemplateEventDispatcher(SystemManager systemManager, BuildableObjectTemplate template, HashSet<Type> componentTypes)
    {
        var eventDispatcherList = new List<IBuildableEntityEventDispatcher>();
        foreach (var componentType in componentTypes)
        {
            // Types missing from the prefab are skipped, so no typed event for a component is
            // raised for templates that lack it.
            if (!template.prefabOnDisk.TryGetComponent(componentType, out var component))
            {
                continue;
            }

            // Closes the generic type over the component type at runtime; the two arguments must
            // match the (SystemManager, BuildableObjectTemplate) constructor, or CreateInstance
            // throws MissingMethodException.
            var eventDispatcher = (IBuildableEntityEventDispatcher)Activator.CreateInstance(
                typeof(BuildableEntityEventDispatcher<>).MakeGenericType(componentType),
                systemManager,
                template);

            eventDispatcherList.Add(eventDispatcher);
        }

        eventDispatchers = eventDispatcherList.ToArray();
    }

    /// <summary>
    /// Calls each typed dispatcher in the order the component types were enumerated.
    /// </summary>
    public void TriggerEntitySpawnend(ulong entityId, bool isLoadedFromSave)
    {
        foreach (var dispatcher in eventDispatchers)
        {
            dispatcher.TriggerEntitySpawned(entityId, isLoadedFromSave);
        }
    }

    public void TriggerEntityDestroyed(ulong entityId)
    {
        foreach (var dispatcher in eventDispatchers)
        {
            dispatcher.TriggerEntityDestroyed(entityId);
        }
    }

    public void TriggerEntityStreamedIn(BuildableObjectGO bgo)
    {
        foreach (var dispatcher in eventDispatchers)
        {
            dispatcher.TriggerEntityStreamedIn(bgo);
        }
    }

    public void TriggerEntityStreamedOut(BuildableObjectGO bgo)
    {
        foreach (var dispatcher in eventDispatchers)
        {
            dispatcher.TriggerEntityStreamedOut(bgo);
        }
    }

    public void TriggerEntityPlaceholderCreated(BuildableObjectGO bgo)
    {
        foreach (var dispatcher in eventDispatchers)
        {
            dispatcher.TriggerEntityPlaceholderCreated(bgo);
        }
    }

    public void TriggerEntityPlaceholderDestroyed(BuildableObjectGO bgo)
    {
        foreach (var dispatcher in eventDispatchers)
        {
            dispatcher.TriggerEntityPlaceholderDestroyed(bgo);
        }
    }
}

// Generics for event dispatching, because we want to use
// the buildableobject templates and require those components to get called. 
internal sealed class BuildableEntityEventDispatcher<T>: IBuildableEntityEventDispatcher
{
    BuildableObjectTemplate template;
    /// <summary>
    /// The component on the template's prefab on disk, shared by every entity of the template;
    /// spawn and destroy events pass it because those calls carry only an entity id, not a live
    /// object.
    /// </summary>
    T sharedCmp;
    SystemEventDispatcher<OnEntitySpawned<T>> entitySpawnedDispatcher;
    SystemEventDispatcher<OnEntityDestroyed<T>> entityDestroyedDispatcher;
    SystemEventDispatcher<OnEntityStreamedIn<T>> entityStreamedInDispatcher;
    SystemEventDispatcher<OnEntityStreamedOut<T>> entityStreamedOutDispatcher;
    SystemEventDispatcher<OnEntityPlaceholderCreated<T>> entityPlaceholderCreatedDispatcher;
    SystemEventDispatcher<OnEntityPlaceholderDestroyed<T>> entityPlaceholderDestroyedDispatcher;

    /// <summary>
    /// All six event dispatchers are fetched here once, so each Trigger call only builds its event
    /// and triggers it.
    /// </summary>
    public BuildableEntityEventDispatcher(SystemManager systemManager, BuildableObjectTemplate template)
    {
        var eventManager = systemManager.World.Events;
        entitySpawnedDispatcher = eventManager.GetEventDispatcher<OnEntitySpawned<T>>();
        entityDestroyedDispatcher = eventManager.GetEventDispatcher<OnEntityDestroyed<T>>();
        entityStreamedInDispatcher = eventManager.GetEventDispatcher<OnEntityStreamedIn<T>>();
        entityStreamedOutDispatcher = eventManager.GetEventDispatcher<OnEntityStreamedOut<T>>();
        entityPlaceholderCreatedDispatcher = eventManager.GetEventDispatcher<OnEntityPlaceholderCreated<T>>();
        entityPlaceholderDestroyedDispatcher = eventManager.GetEventDispatcher<OnEntityPlaceholderDestroyed<T>>();
        // The template dispatcher creates this only when the prefab has T, so this lookup is made
        // on a prefab that carries the component.
        sharedCmp = template.prefabOnDisk.GetComponent<T>();
        this.template = template;
    }

    public void TriggerEntitySpawned(ulong entityId, bool isLoadedFromSave)
    {
        var evt = new OnEntitySpawned<T>
        {
            entityId = entityId,
            entityTemplate = this.template,
            sharedCmp = this.sharedCmp,
            isLoadedFromSave = isLoadedFromSave
        };
        entitySpawnedDispatcher.Trigger(evt, queueEvent: false);
    }

    public void TriggerEntityDestroyed(ulong entityId)
    {
        var evt = new OnEntityDestroyed<T>
        {
            entityId = entityId,
            entityTemplate = this.template,
            sharedCmp = this.sharedCmp
        };
        entityDestroyedDispatcher.Trigger(evt, queueEvent: false);
    }

    public void TriggerEntityStreamedIn(BuildableObjectGO bgo)
    {
        // The live object is expected to carry T like its prefab; if it does not, the error is
        // logged and the event is still raised with a null cmp.
        var cmp = bgo.GetComponent<T>();
        if (cmp == null)
        {
            Debug.LogError("Could not find component of type " + typeof(T).Name + " on gameObject " + bgo.name);
        }

        // entityId comes from the game object's relatedEntityId, linking the live instance back to
        // its entity.
        var evt = new OnEntityStreamedIn<T>
        {
            entityId = bgo.relatedEntityId,
            cmp = cmp
        };
        entityStreamedInDispatcher.Trigger(evt, queueEvent: false);
    }

    public void TriggerEntityStreamedOut(BuildableObjectGO bgo)
    {
        // Same lookup as on stream-in; a missing component is logged, not treated as fatal.
        var cmp = bgo.GetComponent<T>();
        if (cmp == null)
        {
            Debug.LogError("Could not find component of type " + typeof(T).Name + " on gameObject " + bgo.name);
        }

        var evt = new OnEntityStreamedOut<T>
        {
            entityId = bgo.relatedEntityId,
            cmp = cmp
        };
        entityStreamedOutDispatcher.Trigger(evt, queueEvent: false);
    }

    public void TriggerEntityPlaceholderCreated(BuildableObjectGO bgo)
    {
        var cmp = bgo.GetComponent<T>();
        if (cmp == null)
        {
            Debug.LogError("Could not find component of type " + typeof(T).Name + " on gameObject " + bgo.name);
        }

        // Placeholder events carry only the component; no entity id is set.
        var evt = new OnEntityPlaceholderCreated<T>
        {
            cmp = cmp
        };
        entityPlaceholderCreatedDispatcher.Trigger(evt, queueEvent: false);
    }

    public void TriggerEntityPlaceholderDestroyed(BuildableObjectGO bgo)
    {
        var cmp = bgo.GetComponent<T>();
        if (cmp == null)
        {
            Debug.LogError("Could not find component of type " + typeof(T).Name + " on gameObject " + bgo.name);
        }

        var evt = new OnEntityPlaceholderDestroyed<T>
        {
            cmp = cmp
        };
        entityPlaceholderDestroyedDispatcher.Trigger(evt, queueEvent: false);
    }
}
