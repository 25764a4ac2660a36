// Stand-in for Sirenix Odin Inspector: inspector attributes without effect, and the value lists they name.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector {
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class PropertyOrderAttribute : Attribute {
		public float Order;
		public PropertyOrderAttribute(float order) { Order = order; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class BoxGroupAttribute : Attribute {
		public string GroupName;
		public bool CenterLabel;
		/// <summary>
		/// showLabel and order are dropped in this stub; Odin keeps them in ShowLabel and the
		/// group's Order.
		/// </summary>
		public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false, float order = 0) { GroupName = group; CenterLabel = centerLabel; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class FoldoutGroupAttribute : Attribute {
		public string GroupName;
		public bool Expanded;
		public FoldoutGroupAttribute(string groupName, bool expanded, float order = 0) { GroupName = groupName; Expanded = expanded; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ShowIfAttribute : Attribute {
		public string Condition;
		/// <summary>
		/// animate is dropped here; Odin keeps it in Animate.
		/// </summary>
		public ShowIfAttribute(string condition, bool animate = true) { Condition = condition; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ValueDropdownAttribute : Attribute {
		public string ValuesGetter;
		public ValueDropdownAttribute(string valuesGetter) { ValuesGetter = valuesGetter; }
	}

	public struct ValueDropdownItem<T> {
		public string Text;
		public T Value;
		public ValueDropdownItem(string text, T value) { Text = text; Value = value; }
	}

	public class ValueDropdownList<T> : List<ValueDropdownItem<T>> {
		public void Add(string text, T value) { Add(new ValueDropdownItem<T>(text, value)); }
	}

	/// <summary>A scriptable object whose fields the engine serializes as usual.</summary>
	public class SerializedScriptableObject : UnityEngine.ScriptableObject {
	}
}
