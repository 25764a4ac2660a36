/*
 * Exposes a data signal's id, sprite, display name and running index.
 */
using UnityEngine;

public interface IDataSignal
{
    ulong getDataSignalId();

    Sprite getSprite();

    string getName();

    int getRunningIdx();
}
