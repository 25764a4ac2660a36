/*
 * Defines the settings that mods declare and the attributes used to annotate them. ModSettingBase
 * holds metadata, a 64-bit id derived from the owning group, an optional range, and the write lock
 * that applies during gameplay. ModSettingHeader is a label with no value, and ModSetting<T>
 * stores a bool, float, int, string or enum value with conversions to and from int, float and
 * string. Values persist as strings through save and load. load writes the field directly, while
 * the setters and resetToDefault go through the value property, which checks the lock and raises
 * both change events. init must run after identifier is set and before id is read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace RENMETIX.ModKit
{
	/// <summary>
	/// Common shape for every setting. The public fields are plain metadata, while id and hasRange
	/// can only be set through init and setRange.
	/// </summary>
	[NoStrip]
	public abstract class ModSettingBase
	{
		#region Attributes

		public ulong id { get; private set; } // Need this separate from Group path to avoid conflicts between mods.
		
		public string identifier;
		public string title;
		public string description;
		public int sortingOrder;
		public bool requiresRestart;
		public bool serverSync;
		public bool saveLocked;
		public bool hidden;
		/// <summary>
		/// minimum and maximum only have meaning when hasRange is true.
		/// </summary>
		public float minimum;
		public float maximum;
		public bool hasRange { get; private set; }
		public List<ModSettingDropdownOption> dropdownOptions;
		/// <summary>
		/// Owning group, stored by init.
		/// </summary>
		private ModSettings.Group group;

		/// <summary>
		/// Raised after every accepted value change, for listeners inside this assembly.
		/// </summary>
		internal event Action onChanged;

		#endregion

		/// <summary>
		/// Hashes the group's full identifier and this setting's identifier joined by a colon, so
		/// two groups can reuse one setting identifier and still get different ids. For example,
		/// group path X with identifier speed hashes the string X:speed.
		/// </summary>
		public void init(ModSettings.Group group)
		{
			this.group = group;
			string idSource = group.fullIdentifier + ":" + identifier;
			id = GameRoot.generateStringHash64(idSource);
		}
		
		#region Setting Range

		/// <summary>
		/// The only way to set hasRange; the bounds are stored exactly as given.
		/// </summary>
		internal void setRange(float minimum, float maximum)
		{
			hasRange = true;
			this.minimum = minimum;
			this.maximum = maximum;
		}

		#endregion
		
		#region Saving + Loading
		
		/// <summary>
		/// False means the setting has no value to persist.
		/// </summary>
		public abstract bool shouldSave { get; }
		public abstract void load(string value);
		public abstract string save();
		public abstract void resetToDefault();
		
		#endregion

		#region Type + Values

		public abstract SettingType settingType { get; }

		[NoStrip]
		public abstract int getInt();
		[NoStrip]
		public abstract float getFloat();
		[NoStrip]
		public abstract string getString();
		[NoStrip]
		public abstract void setInt(int value);
		[NoStrip]
		public abstract void setFloat(float value);
		[NoStrip]
		public abstract void setString(string value);

		public enum SettingType
		{
			Int,
			Float,
			String,
			Dropdown,
			Header
		}

		#endregion

		#region Locking
	
		/// <summary>
		/// Writes are locked only while the game state is Game, and then only for settings marked
		/// serverSync or saveLocked. Outside that state, every setting is writable.
		/// </summary>
		protected bool isWriteLocked
		{
			get
			{
				if (GlobalStateManager.getCurrentGameState() != GlobalStateManager.GameState.Game)
				{
					return false;
				}

				if (serverSync)
				{
					return true;
				}

				if (saveLocked)
				{
					return true;
				}
				return false;
			}
		}

		#endregion

		/// <summary>
		/// Lets subclasses raise onChanged, which as an event can only be invoked inside this
		/// class.
		/// </summary>
		protected void triggerChanged()
		{
			onChanged?.Invoke();
		}
	}

	/// <summary>
	/// A section heading in the settings list. It stores and saves nothing, reading a value logs an
	/// error and returns 0 or null, and writing is silently ignored.
	/// </summary>
	[NoStrip]
	public class ModSettingHeader : ModSettingBase
	{
		[NoStrip]
		public override bool shouldSave
		{
			get
			{
				return false;
			}
		}

		public override void load(string value)
		{
		}

		public override string save()
		{
			return null;
		}

		public override void resetToDefault()
		{
		}

		[NoStrip]
		public override SettingType settingType
		{
			get
			{
				return SettingType.Header;
			}
		}

		[NoStrip]
		public override int getInt()
		{
			Debug.LogError("Attempted to get int from header setting: " + this.identifier);
			return 0;
		}

		[NoStrip]
		public override float getFloat()
		{
			Debug.LogError("Attempted to get float from header setting: " + this.identifier);
			return 0f;
		}

		[NoStrip]
		public override string getString()
		{
			Debug.LogError("Attempted to get string from header setting: " + this.identifier);
			return null;
		}

		[NoStrip]
		public override void setInt(int value)
		{
		}

		[NoStrip]
		public override void setFloat(float value)
		{
		}

		[NoStrip]
		public override void setString(string value)
		{
		}
	}

	/// <summary>
	/// Typed setting restricted to bool, float, int, string and enum types; any other type makes
	/// the constructor throw.
	/// </summary>
	[NoStrip]
	public class ModSetting<T> : ModSettingBase
	{
		private static readonly Type[] validTypes = new Type[]
		{
			typeof(bool),
			typeof(float),
			typeof(int),
			typeof(string)
		};

		private T _value;
		/// <summary>
		/// The value the setting starts with, restored by resetToDefault.
		/// </summary>
		private T _defaultValue;

		/// <summary>
		/// Receives the new value on each accepted write and fires before the untyped onChanged.
		/// </summary>
		[NoStrip]
		public event Action<T> onValueChanged;

		/// <summary>
		/// Every write raises both events, even when the value is unchanged, unless the lock
		/// rejects it with a warning.
		/// </summary>
		public T value
		{
			[NoStrip]
			get => _value;
			[NoStrip]
			set
			{
				if (isWriteLocked)
				{
					UnityEngine.Debug.LogWarning("Attempted to set mod setting, " + this.identifier + ", while game scene is running. Ignoring.");
					return;
				}
				_value = value;
				onValueChanged?.Invoke(_value);
				triggerChanged();
			}
		}

		public ModSetting() : this(default(T))
		{
		}

		/// <summary>
		/// An enum gets one dropdown option per name, carrying its integer value: an enum with Low
		/// = 0 and High = 5 gives Low/0 and High/5. A bool gets On/1 then Off/0. These options also
		/// make settingType report Dropdown.
		/// </summary>
		public ModSetting(T value)
		{
			if (!validTypes.Contains(typeof(T)) && !typeof(T).IsEnum)
			{
				throw new Exception("Mod setting " + this.identifier + " has invalid type " + typeof(T).Name);
			}
			this._value = value;
			this._defaultValue = value;

			if (typeof(T).IsEnum)
			{
				this.dropdownOptions = new List<ModSettingDropdownOption>();
				var values = Enum.GetValues(typeof(T));
				foreach (var enumValue in values)
				{
					var name = Enum.GetName(typeof(T), enumValue);
					this.dropdownOptions.Add(new ModSettingDropdownOption()
					{
						title = name,
						value = Convert.ToInt32(enumValue),
					});
				}
			}
			else if (typeof(T) == typeof(bool))
			{
				this.dropdownOptions = new List<ModSettingDropdownOption>()
				{
					new ModSettingDropdownOption()
					{
						title = "On",
						value = 1
					},
					new ModSettingDropdownOption()
					{
						title = "Off",
						value = 0
					}
				};
			}
		}
		
		#region Casts

		/// <summary>
		/// Lets a setting be read as its plain value.
		/// </summary>
		[NoStrip]
		public static implicit operator T(ModSetting<T> setting)
		{
			return setting.value;
		}

		/// <summary>
		/// Lets a field be initialized from a plain value: assigning 5 to a ModSetting&lt;int&gt;
		/// builds a new setting whose value and default are both 5.
		/// </summary>
		[NoStrip]
		public static implicit operator ModSetting<T>(T value)
		{
			return new ModSetting<T>(value);
		}

		#endregion

		#region Saving + Loading

		[NoStrip]
		public override bool shouldSave
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Sets the field directly, skipping the write lock and both events. Enum names match
		/// ignoring case, a bool is true only for a case-insensitive true, and other types convert
		/// with the invariant culture. Any failure, including a null value, leaves default(T), such
		/// as 0, false or null.
		/// </summary>
		public override void load(string value)
		{
			try
			{
				if (typeof(T).IsEnum)
				{
					_value = (T) Enum.Parse(typeof(T), value, true);
				}
				else if (typeof(T) == typeof(bool))
				{
					_value = (T) (object) (value.ToLowerInvariant() == "true");
				}
				else
				{
					_value = (T) Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
				}
			}
			catch
			{
				_value = default(T);
			}
		}

		/// <summary>
		/// Uses getString's form, which load reads back: enums by name, bools as true or false, and
		/// floats with invariant formatting.
		/// </summary>
		public override string save()
		{
			return getString();
		}
		
		/// <summary>
		/// Goes through the value setter, so the write lock can block it and it raises the change
		/// events.
		/// </summary>
		public override void resetToDefault()
		{
			this.value = _defaultValue;
		}

		#endregion

		#region Type + Values
		
		/// <summary>
		/// Dropdown options are checked first, so enums and bools report Dropdown, and strings fall
		/// through to String.
		/// </summary>
		public override SettingType settingType
		{
			[NoStrip]
			get
			{
				if (this.dropdownOptions != null && this.dropdownOptions.Count > 0)
				{
					return SettingType.Dropdown;
				}
				else if (typeof(T) == typeof(float))
				{
					return SettingType.Float;
				}
				else if (typeof(T) == typeof(int))
				{
					return SettingType.Int;
				}
				else
				{
					return SettingType.String;
				}
			}
		}

		/// <summary>
		/// Only enum, int and bool have an integer form, with bool mapped to 1 or 0; other types
		/// log an error and return 0.
		/// </summary>
		[NoStrip]
		public override int getInt()
		{
			if (typeof(T).IsEnum)
			{
				return Convert.ToInt32(_value);
			}
			else if (typeof(T) == typeof(int))
			{
				return (int)(Object)_value;
			}
			else if (typeof(T) == typeof(bool))
			{
				return ((bool)(Object)_value) ? 1 : 0;
			}
			else
			{
				UnityEngine.Debug.LogError("Attempted to get int from setting: " + this.identifier + " with type " + typeof(T).Name);
				return 0;
			}
		}

		/// <summary>
		/// int widens to float and bool maps to 1 or 0; enums and strings log an error and return
		/// 0.
		/// </summary>
		[NoStrip]
		public override float getFloat()
		{
			if (typeof(T) == typeof(float))
			{
				return (float)(Object)_value;
			}
			else if (typeof(T) == typeof(int))
			{
				return (int)(Object)_value;
			}
			else if (typeof(T) == typeof(bool))
			{
				return ((bool)(Object)_value) ? 1f : 0f;
			}
			else
			{
				UnityEngine.Debug.LogError("Attempted to get float from setting: " + this.identifier + " with type " + typeof(T).Name);
				return 0f;
			}
		}

		/// <summary>
		/// Floats print with up to seven decimals and a dot separator, so 2.5 gives 2.5 and 3 gives
		/// 3. Other types use their own ToString, so an enum gives its name.
		/// </summary>
		[NoStrip]
		public override string getString()
		{
			if (typeof(T) == typeof(float))
			{
				return ((float)(Object)_value).ToString("0.#######", CultureInfo.InvariantCulture);
			}
			else if (typeof(T) == typeof(bool))
			{
				return ((bool)(Object)_value) ? "true" : "false";
			}
			else
			{
				return _value.ToString();
			}
		}

		/// <summary>
		/// Converts the integer to T and writes it through the setter. Enums accept any integer,
		/// defined or not; bools treat nonzero as true; strings get its decimal text.
		/// </summary>
		[NoStrip]
		public override void setInt(int value)
		{
			if (typeof(T).IsEnum)
			{
				this.value = (T)System.Enum.ToObject(typeof(T), value);
			}
			else if (typeof(T) == typeof(bool))
			{
				this.value = (T)(Object)(value != 0);
			}
			else if (typeof(T) == typeof(int))
			{
				this.value = (T)(Object)value;
			}
			else if (typeof(T) == typeof(float))
			{
				this.value = (T)(Object)((float)value);
			}
			else if (typeof(T) == typeof(string))
			{
				this.value = (T)(Object)(value.ToString());
			}
			else
			{
				UnityEngine.Debug.LogError("Attempted to set int to setting: " + this.identifier + " with type " + typeof(T).Name);
			}
		}

		/// <summary>
		/// A bool treats nonzero as true, and a string uses the same format as getString. Int and
		/// enum settings reject floats with an error instead of truncating them.
		/// </summary>
		[NoStrip]
		public override void setFloat(float value)
		{
			if (typeof(T) == typeof(bool))
			{
				this.value = (T)((Object)(value != 0));
			}
			else if (typeof(T) == typeof(float))
			{
				this.value = (T)(Object)((float)value);
			}
			else if (typeof(T) == typeof(string))
			{
				this.value = (T)(Object)(value.ToString("0.#######", CultureInfo.InvariantCulture));
			}
			else
			{
				UnityEngine.Debug.LogError("Attempted to set float to setting: " + this.identifier + " with type " + typeof(T).Name);
			}
		}

		/// <summary>
		/// Parses the same way load does but writes through the setter. On failure it logs and
		/// keeps the current value rather than falling back to the default.
		/// </summary>
		[NoStrip]
		public override void setString(string value)
		{
			try
			{
				if (typeof(T).IsEnum)
				{
					this.value = (T)Enum.Parse(typeof(T), value, true);
				}
				else if (typeof(T) == typeof(bool))
				{
					this.value = (T)(Object)(value.ToLowerInvariant() == "true");
				}
				else
				{
					this.value = (T)Convert.ChangeType((Object)value, typeof(T), CultureInfo.InvariantCulture);
				}
			}
			catch
			{
				UnityEngine.Debug.LogError("Couldn't convert string to setting: " + this.identifier + " with type " + typeof(T).Name);
				return;
			}
		}

		#endregion
	}

	/// <summary>
	/// Marks a class as a group of settings; like every attribute here, it derives from NoStrip.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	[NoStrip]
	public sealed class ModSettingGroupAttribute : NoStrip
	{
		public ModSettingGroupAttribute() { }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	[NoStrip]
	public sealed class ModSettingServerSyncAttribute : NoStrip
	{
		public ModSettingServerSyncAttribute() { }
	}
	
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	[NoStrip]
	public sealed class ModSettingSaveLockedAttribute : NoStrip
	{
		public ModSettingSaveLockedAttribute() { }
	}
	
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	[NoStrip]
	public sealed class ModSettingRequiresRestartAttribute : NoStrip
	{
		public ModSettingRequiresRestartAttribute() { }
	}
	
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	[NoStrip]
	public sealed class ModSettingHiddenAttribute : NoStrip
	{
		public ModSettingHiddenAttribute() { }
	}
	
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	[NoStrip]
	public sealed class ModSettingIdentifierAttribute : NoStrip
	{
		public readonly string identifier;

		[NoStrip]
		public ModSettingIdentifierAttribute(string identifier)
		{
			this.identifier = identifier;
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	[NoStrip]
	public sealed class ModSettingTitleAttribute : NoStrip
	{
		public readonly string title;

		[NoStrip]
		public ModSettingTitleAttribute(string title)
		{
			this.title = title;
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	[NoStrip]
	public sealed class ModSettingDescriptionAttribute : NoStrip
	{
		public readonly string description;

		/// <summary>
		/// The lines are joined with newline characters, so the two lines A and B become A, a
		/// newline, then B.
		/// </summary>
		[NoStrip]
		public ModSettingDescriptionAttribute(params string[] descriptionLines)
		{
			this.description = string.Join('\n', descriptionLines);
		}
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	[NoStrip]
	public sealed class ModSettingOrderAttribute : NoStrip
	{
		public readonly int sortingOrder;
		[NoStrip]
		public ModSettingOrderAttribute(int sortingOrder)
		{
			this.sortingOrder = sortingOrder;
		}
	}

	/// <summary>
	/// Repeatable, so one field can list several options, each pairing a title with its integer
	/// value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	[NoStrip]
	public sealed class ModSettingOptionAttribute : NoStrip
	{
		public readonly string title;
		public readonly int value;
		
		[NoStrip]
		public ModSettingOptionAttribute(string title, int value)
		{
			this.title = title;
			this.value = value;
		}
	}
	
	[AttributeUsage(AttributeTargets.Field)]
	[NoStrip]
	public sealed class ModSettingRangeAttribute : NoStrip
	{
		public readonly float minimum;
		public readonly float maximum;
		
		/// <summary>
		/// The single-argument form sets minimum to 0, so ModSettingRange(10) covers 0 to 10.
		/// </summary>
		[NoStrip]
		public ModSettingRangeAttribute(float maximum) : this(0, maximum) { }
		
		[NoStrip]
		public ModSettingRangeAttribute(float minimum, float maximum)
		{
			this.minimum = minimum;
			this.maximum = maximum;
		}
	}
}
