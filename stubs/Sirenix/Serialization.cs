// Stand-in for Sirenix.Serialization: the marker attribute, without effect.
using System;

namespace Sirenix.Serialization {
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class OdinSerializeAttribute : Attribute {
	}
}
