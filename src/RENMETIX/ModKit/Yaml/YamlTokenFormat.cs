/*
 * Defines the in-memory YAML tree that the reader builds and the converter walks: string-keyed
 * objects, ordered arrays, raw string values and null. Each node reports its kind through Type,
 * and consumers switch on it or test it with is.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace RENMETIX.ModKit.Yaml
{
	/// <remarks>The YamlToken is the base type for Yaml content.</remarks>
	public abstract class YamlToken
	{
		public enum TokenType
		{
			Object,
			Array,
			Value,
			Null,
		}

		public abstract TokenType Type { get; }

		/// <summary>
		/// One shared instance; the reader pushes it as a placeholder, and the converter detects
		/// null through Type rather than by reference.
		/// </summary>
		public static readonly YamlNull Null = new YamlNull();
	}

	/// <remarks>A YamlObject is a dictionary of YamlTokens, keyed by string.</remarks>
	[DefaultMember("Item")]
	public class YamlObject : YamlToken, IEnumerable<KeyValuePair<string, YamlToken>>
	{
		public override TokenType Type => TokenType.Object;

		private Dictionary<string, YamlToken> _items = new Dictionary<string, YamlToken>();

		public YamlObject()
		{
			_items = new Dictionary<string, YamlToken>();
		}

		public bool TryGetValue(string key, out YamlToken value)
		{
			return _items.TryGetValue(key, out value);
		}

		public bool ContainsKey(string key)
		{
			return _items.ContainsKey(key);
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key; the reader checks ContainsKey first so it can
		/// raise its own error with position context.
		/// </summary>
		public void Add(string key, YamlToken value)
		{
			_items.Add(key, value);
		}

		public IEnumerator<KeyValuePair<string, YamlToken>> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}

	/// <remarks>
	/// A YamlArray is an enumerable collection of YamlTokens.
	/// </remarks>
	public class YamlArray : YamlToken, IEnumerable<YamlToken>
	{
		private List<YamlToken> _items;

		public override TokenType Type => TokenType.Array;

		public int Length => _items.Count;

		/// <summary>
		/// Indexes outside 0 to Length - 1 throw.
		/// </summary>
		public YamlToken this[int index]
		{
			get { return _items[index]; }
		}

		public YamlArray()
		{
			_items = new List<YamlToken>();
		}

		public void Add(YamlToken item)
		{
			_items.Add(item);
		}

		public IEnumerator<YamlToken> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}

	/// <remarks>A YamlValue is a string value.</remarks>
	public class YamlValue : YamlToken
	{
		private string _value;

		public override TokenType Type => TokenType.Value;
		/// <summary>
		/// Always the raw text; turning it into numbers, enums or other types is left to the
		/// converters.
		/// </summary>
		public string Value => _value;

		public YamlValue(string value)
		{
			_value = value;
		}
	}

	/// <remarks>A YamlNull is a null value.</remarks>
	public class YamlNull : YamlToken
	{
		public override TokenType Type => TokenType.Null;
	}


}
