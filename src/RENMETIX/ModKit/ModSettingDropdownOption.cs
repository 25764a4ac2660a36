/*
 * Serializable dropdown entry pairing a display title with the int value it selects.
 */
using System;

namespace RENMETIX.ModKit
{
    [Serializable]
    public struct ModSettingDropdownOption
    {
        public string title;
        public int value;
    }
}
