/*
 * Keeps a set of BuildableObjectGO components that currently exist as placeholders, added on
 * placeholder creation and removed on destruction.
 */
using System.Collections.Generic;


public class BuildableEntityEventValidator : RENMETIX.SystemManager.System
{
    HashSet<BuildableObjectGO> previewBOGOs = new HashSet<BuildableObjectGO>();

    [EventHandler]
    void Handle(OnEntityPlaceholderCreated<BuildableObjectGO> evt)
    {
        previewBOGOs.Add(evt.cmp);
    }

    [EventHandler]
    void Handle(OnEntityPlaceholderDestroyed<BuildableObjectGO> evt)
    {
        previewBOGOs.Remove(evt.cmp);
    }
}
