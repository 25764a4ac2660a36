/*
 * Parses an indentation-based YAML subset one line at a time into a YamlObject tree. Open entries
 * sit on a stack as (key, token, indent). An entry is attached to its parent only when it is
 * popped: when a line at its indent or shallower arrives, or at end of stream. A key with no
 * inline value starts as a Null placeholder. The first child inserted turns it into an array if
 * that child has no key, or into an object if it has one. Dashes mark array items, and only "{}"
 * and "[]" are understood as inline collections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace RENMETIX.ModKit.Yaml
{
	/// <summary>
	/// A YamlTokenReader reads YamlTokens from Yaml files.
	/// </summary>
	/// <remarks>A YamlTokenReader opens Yaml files and streams and converts
	/// them into YamlObjects. The public API consists of a constructor, and
	/// a Read() method which returns the root YamlObject token. Finally, the
	/// reader must be disposed after reading.
	/// </remarks>
	public class YamlTokenReader : IDisposable
	{
		private StreamReader reader;

		/// <summary>
		/// The bottom entry is the root object at indent -2, below any indent a line can have, so
		/// Push never pops it.
		/// </summary>
		private Stack<StackEntry> stack = new Stack<StackEntry>();

		private readonly string errorContext;

		private struct StackEntry
		{
			public string id;
			public YamlToken token;
			public int indentLevel;

			public StackEntry(string id, YamlToken token, int indentLevel)
			{
				this.id = id;
				this.token = token;
				this.indentLevel = indentLevel;
			}
		}

		/// <summary>
		/// Counts lines that go through the main loop and feeds error messages. Comment lines skip
		/// the increment, so they are not counted.
		/// </summary>
		private int lineNumber;

		public YamlTokenReader(Stream stream, string errorContext)
		{
			reader = new StreamReader(stream);
			this.errorContext = errorContext;
		}

		public void Dispose()
		{
			reader.Dispose();
		}

		public YamlObject Read()
		{
			stack.Clear();

			var root = new YamlObject();
			stack.Push(new StackEntry("root", root, -2));


			bool done = false;
			while (!done)
			{
				int indent = ReadSpaces();
				// At end of stream every open entry is folded into its parent, down to the root.
				if (reader.EndOfStream)
				{
					while (stack.Count > 1)
					{
						PopAndInsert();
					}
					stack.Clear();
					return root;
				}


				// Only a '#' that is the first non-space character makes a comment; a '#' later in
				// a line stays part of the value.
				if (reader.Peek() == '#')
				{
					ReadRestOfLine();
					continue;
				}
				// Trace for "a:", "  b: 1", "c: 2": the third line at indent 0 pops b (indent 2),
				// which turns the a placeholder into {b: "1"}. Pushing c then pops a into the
				// root, giving {a: {b: 1}, c: 2}.
				if (GetTopIndent() > indent)
				{
					while (GetTopIndent() > indent)
					{
						PopAndInsert();
					}
				}

				ReadToken(indent, false, 0);

				lineNumber++;
			}

			throw CreateException("Limit reached.", 0);
		}

		private void ReadToken(int indent, bool isInArray, int arrayIndent)
		{
			int c = reader.Peek();
			switch (c)
			{
				case '\t':
					throw CreateException("Tab characters are not supported", indent);
				case '\n':
				case '\r':
					// An empty line outside an array item collapses every open entry into the
					// root.
					if (isInArray == false)
					{
						ReadRestOfLine();
						while (stack.Count > 1)
						{
							PopAndInsert();
						}
						return;
					}
					// A dash alone on its line holds the deeper lines below it. A Null placeholder
					// at the dash's indent takes them in, and the line end is consumed here.
					Push(null, YamlToken.Null, arrayIndent);
					ReadRestOfLine();
					break;
				// For "  - x" the item indent is 2 + 1 + 1 = 4, so x is pushed at 4. The next "  -
				// y" pops x into the parent placeholder, which becomes an array.
				case '-':
					reader.Read();
					int arrayIndent2 = indent + 1 + ReadSpaces();
					if (isInArray)
					{
						// For a dash that directly follows another dash, a Null placeholder at the
						// inner dash's column becomes the nested array.
						Push(null, YamlToken.Null, indent);
					}
					ReadToken(arrayIndent2, true, indent);
					break;
				default:
					string id = ReadIdOrValue(out var isId);
					if (isId)
					{
						// Note, id is an id, need to read value
						string id2 = id;
						id = ReadValue();
						if (isInArray)
						{
							// A key after a dash starts a new object at the dash's indent. Later
							// keys aligned with this key go into that same object.
							Push(null, new YamlObject(), arrayIndent);
						}

						// "a:" with nothing after it stays YamlNull unless deeper lines fill it.
						if (string.IsNullOrEmpty(id))
						{
							Push(id2, YamlToken.Null, indent);
						}
						else if (id == "{}")
						{
							Push(id2, new YamlObject(), indent);
						}
						else if (id == "[]")
						{
							Push(id2, new YamlArray(), indent);
						}
						else
						{
							// Only the first colon splits, so "a: b: c" gives key a the value "b:
							// c".
							Push(id2, new YamlValue(UnquoteValue(id)), indent);
						}
					}
					else
					{
						// Otherwise this is a value
						Push(null, new YamlValue(UnquoteValue(id)), indent);
					}

					ReadRestOfLine();
					break;
			}
		}

		private string ReadIdOrValue(out bool isId)
		{
			string id = "";

			while (!reader.EndOfStream)
			{
				int c = reader.Peek();
				if (c == '\n' || c == '\r')
				{
					isId = false;
					return id.Trim(); // Newline, break and return
				}
				else if (c == ':')
				{
					reader.Read();
					ReadSpaces();
					isId = true;
					return id.Trim(); // Colon, arg is an id
				}
				id += ((char)reader.Read()).ToString();
			}

			isId = false;
			return id.Trim();
		}
		private string ReadValue()
		{
			string value = "";

			while (!reader.EndOfStream)
			{
				var c = reader.Peek();
				if (c == '\n' || c == '\r')
				{
					return value.Trim(); // Newline, break and return
				}

				value += ((char)reader.Read()).ToString();
			}

			return value.Trim();
		}

		/// <summary>
		/// Strips one pair of matching outer quotes and decodes backslash escapes for the quote
		/// character, n, r and backslash. Any other backslash sequence is left as it is.
		/// </summary>
		private string UnquoteValue(string value)
		{
			if (value.StartsWith("\"") && value.EndsWith("\""))
			{
				// Escapes are decoded in one pass, so an escaped backslash followed by n stays a
				// backslash and an n.
				return Regex.Replace(value.Substring(1, value.Length - 2), "\\\\([\"nr\\\\])", UnescapeMatch);
			}
			if (value.StartsWith("'") && value.EndsWith("'"))
			{
				return Regex.Replace(value.Substring(1, value.Length - 2), "\\\\(['nr\\\\])", UnescapeMatch);
			}

			return value;
		}

		private static string UnescapeMatch(Match match)
		{
			string c = match.Groups[1].Value;
			return c == "n" ? "\n" : c == "r" ? "\r" : c;
		}

		/// <summary>
		/// Counts spaces only; a tab at the start of a line stops the count and is rejected by
		/// ReadToken.
		/// </summary>
		private int ReadSpaces()
		{
			int indent = 0;
			while (!reader.EndOfStream && reader.Peek() == ' ')
			{
				reader.Read();
				indent++;
			}
			return indent;
		}

		private void ReadRestOfLine()
		{
			while (!reader.EndOfStream)
			{
				// A CR ends the line, swallowing a following LF if there is one.
				if (reader.Peek() == '\r')
				{
					reader.Read();

					if (reader.Peek() == '\n')
					{
						reader.Read();
					}
					return;
				}
				if (reader.Peek() == '\n')
				{
					reader.Read();
					return;
				}

				reader.Read();
			}
		}

		private int GetTopIndent()
		{
			if (stack.Count != 0)
			{
				return stack.Peek().indentLevel;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Closes every entry at this indent or deeper before pushing, so siblings and their
		/// children are attached first.
		/// </summary>
		private void Push(string id, YamlToken token, int indent)
		{
			while (GetTopIndent() >= indent)
			{
				PopAndInsert();
			}
			stack.Push(new StackEntry(id, token, indent));
		}

		/// <summary>
		/// Attach rules: objects require a key and reject duplicates, arrays reject keys, values
		/// take no children, and a Null placeholder is replaced by a new array or object holding
		/// the entry.
		/// </summary>
		private void PopAndInsert()
		{
			if (stack.Count == 0)
			{
				throw CreateException("Stack underflow.", 0);
			}

			var entry = stack.Pop();

			// Popping the root would leave no container, so that is reported as underflow.
			if (stack.Count == 0)
			{
				throw CreateException("Stack underflow.", 0);
			}

			var containerEntry = stack.Peek();
			var containerToken = containerEntry.token;
			switch (containerToken.Type)
			{
				case YamlToken.TokenType.Object:
					if (entry.id == null)
					{
						throw CreateException("Can't add array elements to object.", 0);
					}
					if ((containerToken as YamlObject).ContainsKey(entry.id))
					{
						throw CreateException("Key '" + entry.id + "' already exists in object.", 0);
					}
					(containerToken as YamlObject).Add(entry.id, entry.token);
					break;
				case YamlToken.TokenType.Array:
					if (entry.id != null)
					{
						throw CreateException("Can't add string keys to array.", 0);
					}
					(containerToken as YamlArray).Add(entry.token);
					break;
				case YamlToken.TokenType.Value:
					throw CreateException("Can't add keys to value.", 0);

				case YamlToken.TokenType.Null:
					if (entry.id == null)
					{
						YamlArray array = new YamlArray() { entry.token };
						ReplaceTopToken(array);
					}
					else
					{
						YamlObject obj = new YamlObject() { { entry.id, entry.token } };
						ReplaceTopToken(obj);
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Keeps the key and indent, so the replaced placeholder is still attached to its own
		/// parent later.
		/// </summary>
		private void ReplaceTopToken(YamlToken newToken)
		{
			var entry = stack.Pop();
			stack.Push(new StackEntry(entry.id, newToken, entry.indentLevel));
		}

		/// <summary>
		/// The message reads "context(line,pos): error", with the same parts also stored as fields
		/// on the exception.
		/// </summary>
		private YamlTokenReaderException CreateException(string error, int linePos)
		{
			return new YamlTokenReaderException($"{this.errorContext}({lineNumber},{linePos}): {error}", errorContext, lineNumber, linePos);
		}
	}

	public sealed class YamlTokenReaderException : Exception
	{
		public readonly string errorContext;
		public readonly int lineNumber;
		public readonly int linePosition;

		public YamlTokenReaderException(string errorMsg, string errorContext, int lineNumber, int linePosition) : base(errorMsg)
		{
			this.lineNumber = lineNumber;
			this.linePosition = linePosition;
			this.errorContext = errorContext;
		}
	}
}
