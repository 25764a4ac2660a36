/*
 * A panel whose contents are refreshed when updatePanel is called.
 */
using UnityEngine;

public interface IWorldSpacePanel
{
    void updatePanel();
}
