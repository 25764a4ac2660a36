/*
 * Walks the arguments in order and sets each matched field as soon as its value converts, so a
 * later failure leaves earlier fields set. ignoreInvalidArguments lets unknown keys and stray
 * words be skipped, but a missing or unconvertible value always makes tryParse log and return
 * false. Fields are looked up through getField and values converted through tryConvert, and
 * getHelpText lists the same public fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Sets the public fields of a settings class (static ones, and those of the given target when it
/// is not null) from a list of arguments. An argument is either "key = value" (as the lines of
/// app.cfg are; leading dashes allowed) or "-key" followed by its value; a bool key without a value
/// reads as true. Keys match the field names, ignoring case.
/// </summary>
public static class ConfigParser
{
    public static bool tryParse<T>(string[] args, bool ignoreInvalidArguments, T target) where T : class
    {
        for (int i = 0; i < args.Length; i++) {
            string arg = args[i].Trim();
            if (arg.Length == 0) {
                continue;
            }

            string key;
            string value = null;
            int separator = arg.IndexOf('=');
            if (separator >= 0) {
                // For " -width = 1920 " this gives key "width" and value "1920".
                key = arg.Substring(0, separator).Trim().TrimStart('-');
                value = arg.Substring(separator + 1).Trim();
            } else if (arg.StartsWith("-")) {
                key = arg.TrimStart('-');
            } else {
                if (!ignoreInvalidArguments) {
                    LogError("Unexpected argument '" + arg + "'.");
                    return false;
                }
                continue;
            }

            FieldInfo field = getField<T>(key, target);
            if (field == null) {
                if (!ignoreInvalidArguments) {
                    LogError("Unknown argument '" + key + "'.");
                    return false;
                }
                continue;
            }

            // A Nullable field such as int? is parsed as its underlying type.
            Type type = Nullable.GetUnderlyingType(field.FieldType) ?? field.FieldType;
            if (separator < 0) {
                // The next argument counts as a value when it does not start with '-' or parses as
                // a number, so "-offset -5" reads -5 while "-fullscreen -width" leaves -width as
                // its own key.
                bool hasValue = i + 1 < args.Length && (!args[i + 1].StartsWith("-") || double.TryParse(args[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out _));
                // A bool key takes the next argument only if bool.TryParse accepts it, as in
                // "-vsync false"; otherwise it reads true and the next argument is read on its own
                // in the next pass.
                if (type == typeof(bool) && !(hasValue && bool.TryParse(args[i + 1].Trim(), out _))) {
                    value = "true";
                } else if (hasValue) {
                    value = args[++i].Trim();
                } else {
                    LogError("Missing value for '" + key + "'.");
                    return false;
                }
            }

            object parsed;
            // Surrounding double quotes are stripped before conversion.
            if (!tryConvert(value.Trim('"'), type, out parsed)) {
                LogError("Invalid value '" + value + "' for '" + key + "' (expected " + type.Name + ").");
                return false;
            }
            // Static fields are set without a target.
            field.SetValue(field.IsStatic ? null : target, parsed);
        }

        return true;
    }

    public static string getHelpText<T>()
    {
        var sb = new StringBuilder();
        sb.AppendLine("Available arguments (-key value on the command line, key = value in app.cfg):");
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)) {
            Type type = Nullable.GetUnderlyingType(field.FieldType) ?? field.FieldType;
            sb.AppendLine("  -" + field.Name + (type == typeof(bool) ? "" : " <" + type.Name + ">"));
        }
        return sb.ToString();
    }

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    private static FieldInfo getField<T>(string key, T target)
    {
        // Instance fields are matched only when there is a target to set them on; an empty key, as
        // from "-" or "= 5", finds nothing.
        BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
        if (target != null) {
            flags |= BindingFlags.Instance;
        }
        return key.Length == 0 ? null : typeof(T).GetField(key, flags);
    }

    private static bool tryConvert(string value, Type type, out object result)
    {
        result = null;
        if (type == typeof(string)) {
            result = value;
            return true;
        }
        if (type == typeof(bool)) {
            // "1" and "0" are accepted besides the true/false words that bool.TryParse reads
            // without regard to case.
            if (value == "1" || value == "0") {
                result = value == "1";
                return true;
            }
            bool b;
            if (bool.TryParse(value, out b)) {
                result = b;
                return true;
            }
            return false;
        }
        if (type.IsEnum) {
            try {
                // Enum names match without regard to case.
                result = Enum.Parse(type, value, true);
                return true;
            } catch (ArgumentException) {
                return false;
            }
        }
        try {
            // The invariant culture makes "1.5" parse the same on every locale; a value out of
            // range, such as "300" for a byte, throws OverflowException and gives false.
            result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return true;
        } catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException) {
            return false;
        }
    }
}
