// Stand-in for Sirenix.Utilities: the collection and reflection helpers the files call.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sirenix.Utilities {
	public static class LinqExtensions {
		public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action) {
			foreach (T item in source) action(item);
			return source;
		}
	}

	public static class MemberInfoExtensions {
		public static bool IsDefined<T>(this ICustomAttributeProvider member) where T : Attribute {
			return member.IsDefined(typeof(T), true);
		}
	}
}
