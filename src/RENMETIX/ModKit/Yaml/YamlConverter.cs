/*
 * Fills objects from a parsed YAML token tree using reflection. Each type is first offered to a
 * fixed list of converters. If none claims it, the code builds arrays and lists element by element
 * and fills classes and structs member by member, recursing through Populate for every nested
 * value. Existing values are passed down and updated in place, so members that the YAML does not
 * mention keep their current values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using RENMETIX.ModKit;

namespace RENMETIX.ModKit.Yaml
{
	/// <summary>
	/// A YAML converter for FoundryTemplate objects.
	/// Finds the converter stored in the converters list that
	/// can convert a given type, and uses it to convert objects.
	/// </summary>
	public sealed class YamlConverter
	{
		/// <summary>
		/// Order matters: TryGetConverter returns the first converter whose CanConvert accepts the
		/// type.
		/// </summary>
		private IYamlConverter[] converters;

		public YamlConverter()
		{
			converters = new IYamlConverter[]
			{
				new FoundryTemplateYamlConverter(),
				new AssetYamlConverter(),
				new EnumYamlConverter(),
				new EnumFlagsYamlConverter(),
				new PrimitiveYamlConverter(),
			};
		}

		/// <summary>
		/// Writes into the given template without replacing it. Only public instance fields of the
		/// static type T are looked up, so fields declared only on a subclass are skipped. Keys
		/// without a matching field are ignored, and properties are not checked here.
		/// </summary>
		public void Populate<T>(YamlToken token, ref T value) where T : FoundryTemplate
		{
			if (token.Type == YamlToken.TokenType.Null)
			{
				throw new Exception("Can't populate a template with null.");
			}

			var obj = token as YamlObject;

			if (token is not YamlObject)
			{
				throw new Exception("Expected a YamlObject");
			}

			var valueType = typeof(T);

			foreach (var kvp in obj)
			{
				var key = kvp.Key;
				var field = valueType.GetField(key, BindingFlags.Public | BindingFlags.Instance);

				if (field != null)
				{
					// The current field value is passed in so that nested objects are updated
					// rather than rebuilt.
					object fieldValue = field.GetValue(value);
					Populate(kvp.Value, field.FieldType, ref fieldValue);
					field.SetValue(value, fieldValue);
				}
			}
		}

		public void Populate(YamlToken token, Type valueType, ref object value)
		{
			// A converter, when found, handles the token completely and takes priority over the
			// array, list and object handling below.
			if (TryGetConverter(valueType, out var converter))
			{
				value = converter.FromToken(token, valueType, value);
				return;
			}

			if (valueType.IsArray)
			{
				if (token.Type == YamlToken.TokenType.Null)
				{
					value = null;
					return;
				}

				if (token is YamlArray array == false)
				{
					throw new Exception("Expected a YamlArray");
				}

				// A new array sized to the YAML array replaces any existing one. For example,
				// three items always give a length of 3, whatever the old array held.
				var arrayValue = (Array)Activator.CreateInstance(valueType, array.Length);
				var elementType = valueType.GetElementType();
				for (var i = 0; i < arrayValue.Length; i++)
				{
					object elementValue = arrayValue.GetValue(i);
					Populate(array[i], elementType, ref elementValue);
					arrayValue.SetValue(elementValue, i);
				}

				value = arrayValue;
			}
			else if (typeof(System.Collections.IList).IsAssignableFrom(valueType))
			{
				if (token.Type == YamlToken.TokenType.Null)
				{
					value = null;
					return;
				}

				if (token is YamlArray array == false)
				{
					throw new Exception("Expected a YamlArray");
				}

				// The list type needs a parameterless constructor, and its element type is taken
				// from the first generic argument.
				var listValue = (System.Collections.IList)Activator.CreateInstance(valueType);
				var elementType = valueType.GetGenericArguments()[0];

				if (elementType == null)
				{
					throw new Exception("Expected a list of elements");
				}

				// ScriptableObject elements and types without a parameterless constructor start as
				// null. The object branch then creates them with Activator if no converter claims
				// the type.
				bool useDefaultConstructor =
					typeof(ScriptableObject).IsAssignableFrom(elementType) == false &&
					elementType.GetConstructor(new Type[0]) != null;

				for (var i = 0; i < array.Length; i++)
				{
					object elementValue = useDefaultConstructor ? Activator.CreateInstance(elementType) : null;
					Populate(array[i], elementType, ref elementValue);
					listValue.Add(elementValue);
				}

				value = listValue;
			}

			else if (valueType.IsClass || (valueType.IsValueType && !valueType.IsEnum && !valueType.IsPrimitive))
			{
				if (token.Type == YamlToken.TokenType.Null)
				{
					value = null;
					return;
				}

				if (token is YamlObject obj == false)
				{
					throw new Exception("Expected a YamlObject");
				}

				// An existing instance is reused, so only the keys present in the YAML change it.
				if (value == null)
				{
					// v3_fpm gets an explicit (0, 0, 0) construction instead of Activator.
					if (valueType == typeof(v3_fpm))
					{
						value = new v3_fpm(0, 0, 0);
					}
					else
					{
						value = Activator.CreateInstance(valueType);
					}
				}

				foreach (var kvp in obj)
				{
					var key = kvp.Key;
					var field = valueType.GetField(key, BindingFlags.Public | BindingFlags.Instance);

					// A public field wins over a property of the same name, and a key with neither
					// is ignored.
					if (field == null)
					{
						var property = valueType.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
						if (property != null)
						{
							object propertyValue = property.GetValue(value);
							Populate(kvp.Value, property.PropertyType, ref propertyValue);
							property.SetValue(value, propertyValue);
						}
					}
					else
					{
						object fieldValue = field.GetValue(value);
						Populate(kvp.Value, field.FieldType, ref fieldValue);
						field.SetValue(value, fieldValue);
					}
				}
			}

			else
			{
				// Enums and primitives reach this point only if no converter accepted them.
				throw new Exception("Unsupported type: " + valueType.Name);
			}
		}

		private bool TryGetConverter(Type objectType, out IYamlConverter converter)
		{
			foreach (IYamlConverter c in converters)
			{
				if (c.CanConvert(objectType))
				{
					converter = c;
					return true;
				}
			}

			converter = null;
			return false;
		}
	}
}
