/*
 * Marker attribute with no members, applicable only to fields.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public sealed class DoNotLocalize : Attribute
{
}
