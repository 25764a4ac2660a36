// Stand-in for Unity.Burst's [BurstCompile]: marks code for the Burst compiler, no effect here.
using System;

namespace Unity.Burst
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
	public sealed class BurstCompileAttribute : Attribute
	{
	}
}
