using System;
using UnityEngine.Scripting;

/// <summary>
/// Marks as function as remotely executable on another machine. Static functions and member functions of systems can be marked as RPCs.
/// Supported parameter types: integers, bools, floats, strings, structs, and RPCSpan for passing arrays through as parameters.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class FoundryRPC : Preserve
{
    /// <summary>
    /// Marks as function as remotely executable on another machine.
    /// </summary>
    public FoundryRPC()
    { }
}
