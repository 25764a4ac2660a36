/*
 * Declares a createBindings entry point whose body is empty.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class EditorGUIBindings
{
	public static void createBindings()
	{
	}
}
