using System;

/// <summary>
/// Marks a static method without parameters as a self-check of the code beside it.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class UnitTestAttribute : Attribute
{
}
