/*
 * Implementers close their frame when iec_triggerFrameClose is called.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public interface IEscapeCloseable
{
    void iec_triggerFrameClose();
}
