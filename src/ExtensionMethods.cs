/*
 * Provides static extension and helper methods shared by game and UI code. Many numeric helpers
 * work on fixed-point longs where 10000 stands for one unit. toFPM(string) builds such a value
 * from decimal text, while the kW, kJ, long liter and Celsius formatters divide by 10000 again
 * and, when a unit is shown, hand the rounded number to PoMgr._po with a key and a default
 * pattern. The rest are independent helpers for input-field selection, bit-flag tests, hashing,
 * raycast hit ordering, child traversal, string parsing and RectTransform edges. The only shared
 * state is a static comparer and a table of float format strings.
 */
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static class ExtensionMethods
{
    #region select_advanced
    /// <summary>
    /// Opens a Unity InputField, or failing that a TMP_InputField, with a synthetic pointer click,
    /// then makes the object the EventSystem's current selection for controller navigation. On
    /// Steam Deck it returns before either step, so nothing is clicked or selected.
    /// </summary>
    public static void select_advanced(this Selectable selectable, EventSystem eventSystem)
    {
        if (AppVersion.IsSteamDeck()) return; // on steam deck, just select the input field -> in game controller should be active. Clicking would show keyboard and general confusion. same for tmp below
        InputField unityInput = selectable.GetComponent<InputField>();
        if (unityInput != null)
        {
            unityInput.OnPointerClick(new PointerEventData(eventSystem));
        }
        else
        {
            TMP_InputField tmpInput = selectable.GetComponent<TMP_InputField>();
            if (tmpInput != null)
            {
                tmpInput.OnPointerClick(new PointerEventData(eventSystem));
            }
        }
        eventSystem.SetSelectedGameObject(selectable.gameObject, new BaseEventData(eventSystem)); // controller input
    }
    #endregion

    #region Integer and Bit-Operations methods
    /// <summary>
    /// True only if every bit of flagToCheck is set in u. A zero flag always yields true.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool checkFlag(this ushort u, ushort flagToCheck)
    {
        return (u & flagToCheck) == flagToCheck;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool checkFlag(this byte u, byte flagToCheck)
    {
        return (u & flagToCheck) == flagToCheck;
    }
    #endregion
    #region String and toFPM conversion methods
    /// <summary>
    /// Parses unsigned decimal text such as "12" or "3.75" into a fixed-point long scaled by 10000.
    /// The first pass rejects anything but digits and a single '.', logging an error and returning
    /// 0, so signs, spaces and a second point all give 0. For example, "42" has no point, so its
    /// digits sum to 4*10 + 2, which is multiplied by 10000 to give 420000.
    /// </summary>
    public static long toFPM(this String s)
    {
        if (s.Length == 0)
        {
            return 0;
        }

        bool decPointFound = false;

        int decimalPointPosition = 0;
        for (int i = 0; i < s.Length; ++i)
        {
            if (s[i] == '.')
            {
                if (decPointFound)
                {
                    Debug.LogError("toFPM parsing failed for string: " + s);
                    return 0;
                }
                decimalPointPosition = i;
                decPointFound = true;
            }
            else
            {
                switch (s[i])
                {
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        break;
                    default:
                        Debug.LogError("toFPM parsing failed for string: " + s);
                        return 0;
                }
            }
        }

        if (!decPointFound)
        {
            long val = 0;
            for (int i = s.Length - 1; i >= 0; --i)
            {
                val += (s[i] - '0') * pow(10, s.Length - (i + 1));
            }
            return val * 10000;
        }
        else
        {
            // With a point, the integer part is built the same way and scaled by 10000. Fraction
            // digits are then added one by one: the first is multiplied by 10 to the power
            // getDigitsAfterComma() minus 1, and each following digit by a tenth of that. Digits
            // beyond that count are dropped, not rounded. "." alone and ".5" are accepted, with an
            // integer part of 0.
            long valWithFrac = 0;

            for (int i = decimalPointPosition - 1; i >= 0; --i)
            {
                valWithFrac += (s[i] - '0') * pow(10, decimalPointPosition - (i + 1));
            }
            valWithFrac *= 10000;

            int digitNo = FixedPointMath.getDigitsAfterComma() - 1;

            //take the numbers from behind and put them in their place
            for (int i = decimalPointPosition + 1; i < s.Length; ++i)
            {
                if (digitNo >= 0)
                {
                    long digit = s[i] - '0';
                    long exp = pow(10, digitNo);
                    valWithFrac += digit * exp;
                    --digitNo;
                }
                else
                {
                    break;
                }
            }
            return valWithFrac;
        }
    }

    /// <summary>
    /// Raises l to a whole power by repeated multiplication. exp 0 returns 1, and exp 3 gives l*l*l
    /// after two loop passes.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long pow(this long l, long exp)
    {
        if (exp == 0)
        {
            return 1;
        }
        long val = l;
        for (int i = 1; i < exp; ++i)
        {
            val *= l;
        }
        return val;
    }
    #endregion

    #region Formatted String methods (UI)
    /// <summary>
    /// Formats a fixed-point power value (10000 per kW), choosing the unit by size: kW below
    /// 10,000,000 (1000 kW), MW below 10,000,000,000, and GW above that. For example, 25,000,000
    /// becomes 2.5 MW, rounded to one digit and formatted with "N1", which also inserts group
    /// separators. The division is done in float, so very large values lose precision before
    /// rounding.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string toKiloWatt(this long l, int digitsToRoundKW = 0, int digitsToRoundMW = 1, int digitsToRoundGW = 2, bool addUnitText = true)
    {
        if (Mathf.Abs(l) < 10000000)
        {
            double res = Math.Round((l / 10000.0f), digitsToRoundKW);
            string resAsString = res.ToString("N" + digitsToRoundKW.ToString());

            if(addUnitText)
            {
                resAsString = PoMgr._po("EXTENSION_KILO_WATT", "{0} kW", resAsString);
            }

            return resAsString;
        }
        else if (Mathf.Abs(l) < 10000000000)
        {
            double res = Math.Round((l / 10000000.0f), digitsToRoundMW);
            string resAsString = res.ToString("N" + digitsToRoundMW.ToString());

            if(addUnitText)
            {
                resAsString = PoMgr._po("EXTENSION_MEGA_WATT", "{0} MW", resAsString);
            }

            return resAsString;
        }
        else
        {
            double res = Math.Round((l / 10000000000.0f), digitsToRoundGW);
            string resAsString = res.ToString("N" + digitsToRoundGW.ToString());

            if(addUnitText)
            {
                resAsString = PoMgr._po("EXTENSION_GIGA_WATT", "{0} GW", resAsString);
            }

            return resAsString;
        }
    }

    /// <summary>
    /// Uses the same fixed-point scale as toKiloWatt but switches to MJ at 10,000,000 (1000 kJ).
    /// The rounded double itself is passed on rather than a pre-formatted string, so 15,000,000
    /// gives 1.5 with the default two MJ digits.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string toKiloJoule(this long l, int digitsToRoundKJ = 0, int digitsToRoundMJ = 2, bool addUnitText = true)
    {
        if (Mathf.Abs(l) >= 10000000)
        {
            double res = Math.Round((l / 10000000.0f), digitsToRoundMJ);
            if (addUnitText)
            {
                return PoMgr._po("EXTENSION_MEGA_JOULE", "{0} MJ", res);
            }
            else
            {
                return res.ToString();
            }
        }
        else
        {
            double res = Math.Round((l / 10000.0f), digitsToRoundKJ);
            if (addUnitText)
            {
                return PoMgr._po("EXTENSION_KILO_JOULE", "{0} kJ", res);
            }
            else
            {
                return res.ToString();
            }
        }
    }

    /// With format specifier
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string toKiloJoule(this long l, int digitsToRoundKJ, int digitsToRoundMJ, string formatStringKJ, string formatStringMJ, bool addUnitText = true)
    {
        // Uses the same thresholds as the other overload, but the rounded value first goes through
        // string.Format with formatStringKJ or formatStringMJ. Those patterns need a {0}
        // placeholder, such as "{0:0.0}", for the number to appear.
        if (Mathf.Abs(l) >= 10000000)
        {
            double res = Math.Round(l / 10000000.0f, digitsToRoundMJ);
            if (addUnitText)
            {
                return PoMgr._po("EXTENSION_MEGA_JOULE", "{0} MJ", string.Format(formatStringMJ, res));
            }
            else
            {
                return string.Format(formatStringMJ, res);
            }
        }
        else
        {
            double res = Math.Round((l / 10000.0f), digitsToRoundKJ);
            if (addUnitText)
            {
                return PoMgr._po("EXTENSION_KILO_JOULE", "{0} kJ", string.Format(formatStringKJ, res));
            }
            else
            {
                return string.Format(formatStringKJ, res);
            }
        }
    }

    /// <summary>
    /// Picks rounding digits for a fixed-point volume (10000 per liter). It starts at 2, drops one
    /// above 1,000,000 (100 l) and another above 10,000,000 (1000 l), and adds one below 100 (0.01
    /// l) and another below 10. For example, 25,000,000 gives 0 digits and 2500 l, while 50 gives 3
    /// digits and 0.005 l. The upper checks use the signed value, so large negative volumes keep
    /// two digits.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string toLiter(this long l)
    {
        int digitsToRound = 2;
        if (l > 1000000)
        {
            --digitsToRound;
        }
        if (l > 10000000)
        {
            --digitsToRound;
        }
        if (Math.Abs(l) < 100)
        {
            ++digitsToRound;
        }
        if (Math.Abs(l) < 10)
        {
            ++digitsToRound;
        }
        return PoMgr._po("EXTENSION_LITER", "{0} l", Math.Round((l / 10000.0f), digitsToRound));
    }

    /// <summary>
    /// Takes a value already in liters, not fixed-point. Values of 1000 l and up and of 100 l and
    /// up use the matching parameters. Smaller non-zero values switch to 3 digits below 0.01 and to
    /// 4 below 0.001, and anything below 0.0001 in magnitude is replaced by 0.0001 so it never
    /// reads as zero. The chosen count also indexes floatPrecisionFormatStrings, so it must lie
    /// between 0 and 9.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string toLiter(this float l, int digitsToRoundToRegular = 2, int digitsToRoundAbove100 = 1, int digitsToRoundAbove1000 = 0, bool useSpaceBetweenNumberAndLabel = true)
    {
        int digitsToRound = digitsToRoundToRegular;
        if (l >= 1000)
        {
            digitsToRound = digitsToRoundAbove1000;
        }
        else if (l >= 100)
        {
            digitsToRound = digitsToRoundAbove100;
        }
        else if (!Mathf.Approximately(l, 0))
        {
            if (Math.Abs(l) < 0.0001f)
            {
                digitsToRound = 4;
                l = 0.0001f;
            }
            else if (Math.Abs(l) < 0.001f)
            {
                digitsToRound = 4;
            }
            else if (Math.Abs(l) < 0.01f)
            {
                digitsToRound = 3;
            }
        }
        if (useSpaceBetweenNumberAndLabel)
        {
            return PoMgr._po("EXTENSION_LITER", "{0} l", Math.Round(l, digitsToRound).ToString(floatPrecisionFormatStrings[digitsToRound]));
        }
        else
        {
            return PoMgr._po("EXTENSION_LITER_WITHOUT_SPACE", "{0}l", Math.Round(l, digitsToRound).ToString(floatPrecisionFormatStrings[digitsToRound]));
        }
    }

    /// <summary>
    /// Divides the fixed-point value by 10000, so 215000 is shown as 21.5 °C with the default two
    /// digits.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string toTemperatureCelsius(this long celsius, int digits = 2)
    {
        return PoMgr._po("EXTENSION_DEGREES_CELSIUS", "{0} °C", Math.Round((celsius / 10000.0f), digits));
    }

    /// <summary>
    /// Reverses the scale of the string toFPM for display: 125000 with 2 digits gives 12.5, using
    /// float division and the default ToString of the current culture.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string toFPM(this long number, int digits)
    {
        return Math.Round((number / 10000.0f), digits).ToString();
    }

    /// <summary>
    /// Abbreviates a count with k, M or B. int.MinValue is first raised by one because its absolute
    /// value does not fit in an int.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string toShortenedNumber(this int number)
    {
        if (number == int.MinValue)
        {
            number += 1;
        }
        if (Mathf.Abs(number) < 1000)
        {
            return number.ToString();
        }
        else if (Mathf.Abs(number) < 10000)
        {
            // 1234 gives 1.234, which is shown as "1.2k". The value is rounded to one fraction
            // digit first, so 1960 gives "2.0k".
            double fullNumb = Math.Round(number / 1000.0, 1);
            int wholeNumPart = (int)fullNumb;
            int decimalDigit = (int)Math.Round((fullNumb - wholeNumPart) * 10.0);
            return PoMgr._po("EXTENSION_SHORTENED_NUMBER_1K", "{0}.{1}k", wholeNumPart, decimalDigit);
        }
        else if (Mathf.Abs(number) < 1000000)
        {
            // From 10,000 to 999,999, only whole thousands are shown, truncated toward zero:
            // 15,678 becomes "15k" and 999,960 becomes "999k".
            double fullNumb = number / 1000.0;
            int wholeNumPart = (int)fullNumb;
            int decimalDigit = (int)Math.Round((fullNumb - wholeNumPart) * 10.0);
            return PoMgr._po("EXTENSION_SHORTENED_NUMBER_10K", "{0}k", wholeNumPart);
        }
        else if (Mathf.Abs(number) < 10000000)
        {
            // Rounded to one digit before splitting, so 9,960,000 becomes 10.0 and is shown as
            // "10.0M".
            double fullNumb = Math.Round(number / 1000000.0, 1);
            int wholeNumPart = (int)fullNumb;
            int decimalDigit = (int)Math.Round((fullNumb - wholeNumPart) * 10.0);
            return PoMgr._po("EXTENSION_SHORTENED_NUMBER_1M", "{0}.{1}M", wholeNumPart, decimalDigit);
        }
        else if (Mathf.Abs(number) < 1000000000)
        {
            // Shows whole millions only, truncated, so 123,456,789 shows "123M".
            double fullNumb = number / 1000000.0;
            int wholeNumPart = (int)fullNumb;
            int decimalDigit = (int)Math.Round((fullNumb - wholeNumPart) * 10.0);
            return PoMgr._po("EXTENSION_SHORTENED_NUMBER_10M", "{0}M", wholeNumPart);
        }
        else
        {
            // From one billion up, one rounded digit is shown: 2,147,483,647 gives 2.1, split into
            // 2 and 1, giving "2.1B".
            double fullNumb = Math.Round(number / 1000000000.0, 1);
            int wholeNumPart = (int)fullNumb;
            int decimalDigit = (int)Math.Round((fullNumb - wholeNumPart) * 10.0);
            return PoMgr._po("EXTENSION_SHORTENED_NUMBER_1B", "{0}.{1}B", wholeNumPart, decimalDigit);
        }
    }

    /// <summary>
    /// Splits whole seconds with integer division. Hours are not wrapped at 24, so 3725 gives
    /// 01:02:05 and 90000 gives 25:00:00. D2 is only a minimum width, so 100 or more hours print
    /// three digits.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string secondsToDurationHHMMSS(this ulong seconds)
    {
        int hoursLeft = Mathf.FloorToInt(seconds / 3600);
        int minutesLeft = Mathf.FloorToInt((seconds / 60) % 60);
        int secondsLeft = Mathf.FloorToInt(seconds % 60);

        return string.Format("{0:D2}:{1:D2}:{2:D2}", hoursLeft, minutesLeft, secondsLeft);
    }
    #endregion

    #region Collection Methods

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool _Contains(this ulong[] array, ulong value)
    {
        // Linear scan comparing each element with ==. An empty array returns false.
        foreach (ulong u in array)
        {
            if (u == value)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Hash and Encoding methods
    /// <summary>
    /// Mixes a value into a running hash by adding it with wrap-around, then rotating the 64 bits
    /// right by 7 so the low 7 bits move to the top. Because of the rotation, the result depends on
    /// the order of calls. Starting from 0, adding 128 gives 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void addToHash(this ref ulong u, ulong add)
    {
        u += add;
        u = (u >> 7) | (u << (64 - 7));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void addToHash(this ref ulong u, long add)
    {
        // The cast keeps the bit pattern, so adding -1 adds 0xFFFFFFFFFFFFFFFF before the same
        // rotation.
        u += (ulong)add;
        u = (u >> 7) | (u << (64 - 7));
    }
    #endregion

    #region RayCastHit Methods
    public delegate void ChildHandler(GameObject child);

    /// <summary>
    /// Orders hits by ascending distance. Because r is b minus a, a farther hit a returns 1 and
    /// sorts after b, and equal distances return 0.
    /// </summary>
    class RayCastHitComparer : IComparer<RaycastHit>
    {
        public int Compare(RaycastHit a, RaycastHit b)
        {
            float r = b.distance - a.distance;
            if (r < 0)
            {
                return 1;
            }
            else if (r > 0)
            {
                return -1;
            }
            else
                return 0;
        }
    }
    private static RayCastHitComparer raycastHitComparer = new RayCastHitComparer();

    /// <summary>
    /// Returns the index of the smallest distance among the first count hits, keeping the earlier
    /// index on ties. Hits at 10000 or farther are never chosen; if none qualify, or count is 0,
    /// index 0 is returned.
    /// </summary>
    public static int findNearestHit(this RaycastHit[] hitInfos, int count)
    {
        float closestDistance = 10000;
        int nearestIndex = 0;
        for (int i = 0; i < count; ++i)
        {
            float distance = hitInfos[i].distance;
            if (closestDistance > distance)
            {
                closestDistance = distance;
                nearestIndex = i;
            }
        }
        return nearestIndex;
    }

    /// <summary>
    /// Sorts only the first count entries in place, nearest first. Entries after count keep their
    /// positions.
    /// </summary>
    public static void sort(this RaycastHit[] hitInfos, int count)
    {
        Array.Sort(hitInfos, 0, count, raycastHitComparer);
    }

    /// <summary>
    /// Picks the result with the highest depth, keeping the first on ties. An empty list returns 0.
    /// </summary>
    public static int findNearestHit(this List<RaycastResult> hitInfos)
    {
        int closestDepth = int.MinValue;
        int nearestIndex = 0;
        for (int i = 0; i < hitInfos.Count; ++i)
        {
            int depth = hitInfos[i].depth;
            if (closestDepth < depth)
            {
                closestDepth = depth;
                nearestIndex = i;
            }
        }
        return nearestIndex;
    }
    #endregion

    #region GameObject and Flag operation methods
    /// <summary>
    /// Visits children depth-first, calling the handler on each child before its own children. The
    /// object itself is never passed to the handler.
    /// </summary>
    public static void iterateChildren(this GameObject gameObject, ChildHandler childHandler, bool recursive)
    {
        foreach (Transform tr in gameObject.transform)
        {
            childHandler(tr.gameObject);
            if (recursive)
            {
                iterateChildren(tr.gameObject, childHandler, recursive);
            }
        }
    }

    /// <summary>
    /// True only if all bits of flag are set, so flag 0 is always true.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlag(this int self, int flag)
    {
        return (self & flag) == flag;
    }

    /// <summary>
    /// Applies the same all-bits test as HasFlag, written directly on the enum type with &amp;
    /// instead of Enum.HasFlag. The overloads below repeat it for other flag enums.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this ItemTemplate.ItemTemplateFlags self, ItemTemplate.ItemTemplateFlags flag)
    {
        return (self & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this ItemTemplate.HandheldSubType self, ItemTemplate.HandheldSubType flag)
    {
        return (self & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this TerrainBlockType.TerrainTypeFlags self, TerrainBlockType.TerrainTypeFlags flag)
    {
        return (self & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this TerrainBlockType.DecorFlags self, TerrainBlockType.DecorFlags flag)
    {
        return (self & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this TerrainBlockType.OreSpawnFlags self, TerrainBlockType.OreSpawnFlags flag)
    {
        return (self & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this ElementTemplate.ElementTemplateFlags self, ElementTemplate.ElementTemplateFlags flag)
    {
        return (self & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this ResearchTemplate.ResearchTemplateFlags self, ResearchTemplate.ResearchTemplateFlags flag)
    {
        return (self & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this BuildableObjectTemplate.PoleGridTypes self, BuildableObjectTemplate.PoleGridTypes flag)
    {
        return (self & flag) == flag;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this BuildableObjectTemplate.SimulationSleepFlags self, BuildableObjectTemplate.SimulationSleepFlags flag)
    {
        return (self & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this ElementTemplate.ElementTemplateFuelFlags self, ElementTemplate.ElementTemplateFuelFlags flag)
    {
        return (self & flag) == flag;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasFlagNonAlloc(this SkyPlatformUpgradeTemplate.SkyPlatformUpgradeTemplateFlags self, SkyPlatformUpgradeTemplate.SkyPlatformUpgradeTemplateFlags flag)
    {
        return (self & flag) == flag;
    }
    #endregion

    #region String Methods
    public static string appendLine(this string s, string line, ref bool isFirstRow)
    {
        // Adds a newline before line unless isFirstRow is set, then clears the flag, so repeated
        // calls separate lines without a leading newline. Strings are immutable, so the caller
        // must keep the returned value.
        if (isFirstRow)
        {
            isFirstRow = false;
        }
        else
        {
            s += "\n";
        }
        s += line;
        return s;
    }

    public static double tryParseDouble(this string s, out bool anyError)
    {
        anyError = true;
        double performanceCurveRemainingRaw = 0.0;
        if (s != "")
        {
            try
            {
                performanceCurveRemainingRaw = Convert.ToDouble(s);
                anyError = false;
            }
            catch (Exception) { }
        }
        return performanceCurveRemainingRaw;
    }

    public static int tryParseInt(this string s, out bool anyError)
    {
        // Values outside the int range throw inside Convert.ToInt32 and come back as 0 with
        // anyError true.
        anyError = true;
        int performanceCurveRemainingRaw = 0;
        if (s != "")
        {
            try
            {
                performanceCurveRemainingRaw = Convert.ToInt32(s);
                anyError = false;
            }
            catch (Exception) { }
        }
        return performanceCurveRemainingRaw;
    }

    public static uint tryParseUInt(this string s, out bool anyError)
    {
        // A negative number such as "-1" is out of range for uint, so it yields 0 with anyError
        // true.
        anyError = true;
        uint performanceCurveRemainingRaw = 0;
        if (s != "")
        {
            try
            {
                performanceCurveRemainingRaw = Convert.ToUInt32(s);
                anyError = false;
            }
            catch (Exception) { }
        }
        return performanceCurveRemainingRaw;
    }
    #endregion

    #region v3/v3i Methods
    public static Vector3 toUnityV3(this v3 v)
    {
        // Copies the three components into Unity's Vector3.
        return new Vector3(v.x, v.y, v.z);
    }

    public static Vector3Int toUnityV3I(this v3i v)
    {
        return new Vector3Int(v.x, v.y, v.z);
    }
    #endregion

    #region RectTransform Methods
    public static void setLeft(this RectTransform rt, float left)
    {
        // offsetMin is measured from the lower-left anchors, so left and bottom insets are stored
        // unchanged.
        rt.offsetMin = new Vector2(left, rt.offsetMin.y);
    }

    public static void setRight(this RectTransform rt, float right)
    {
        // offsetMax is measured from the upper-right anchors, so a right inset of 10 is stored as
        // -10; setTop follows the same rule.
        rt.offsetMax = new Vector2(-right, rt.offsetMax.y);
    }

    public static void setTop(this RectTransform rt, float top)
    {
        rt.offsetMax = new Vector2(rt.offsetMax.x, -top);
    }

    public static void setBottom(this RectTransform rt, float bottom)
    {
        rt.offsetMin = new Vector2(rt.offsetMin.x, bottom);
    }
    #endregion
    #region other Methods
    /// <summary>
    /// Scales each channel from 0–1 to 0–255 and prints two hex digits per channel, leaving alpha
    /// out. For example, (1, 0.5, 0) gives FF8000, since 127.5 rounds to 128.
    /// </summary>
    public static string ColorToHex(Color color, bool addHashInFront)
    {
        int r = Mathf.RoundToInt(color.r * 255f);
        int g = Mathf.RoundToInt(color.g * 255f);
        int b = Mathf.RoundToInt(color.b * 255f);
        return (addHashInFront ? "#" : "") + string.Format("{0:X2}{1:X2}{2:X2}", r, g, b);
    }

    /// <summary>
    /// The elapsed time in milliseconds with its fraction.
    /// </summary>
    public static float ElapsedMillisecondsFloat(this System.Diagnostics.Stopwatch stopwatch)
    {
        return (float)stopwatch.Elapsed.TotalMilliseconds;
    }
    #endregion

    /// <summary>
    /// Indexed by a digit count from 0 to 9 in toLiter(float). The F patterns keep trailing zeros,
    /// so 2.5 with two digits prints 2.50.
    /// </summary>
    private static string[] floatPrecisionFormatStrings = new string[] { "F0", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9" };
}
