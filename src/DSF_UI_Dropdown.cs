/*
 * Fills a TextMeshPro dropdown with operator or output-type options and converts between list
 * index and stored code. Operator options are added in code order, comparisons 0 to 5 then math
 * and logic 6 to 14, matching getStrFromOperator. When comparisons are hidden the list starts at
 * code 6, so onValueChanged adds 6 and setValue subtracts it. init must run first, since it sets
 * the parent and builds the list.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;

public class DSF_UI_Dropdown : MonoBehaviour {
    public UIDropdown uiDropdown;
    public DSF_DropdownType type;
    public bool showMathOperators;
    public bool showComparisonOperators = true;
    private DSF_Base parent;

    public enum DSF_DropdownType : byte {
        Operator,
        OutputValue,
    }

    public void init(DSF_Base parent) {
        this.parent = parent;

        // Clearing first means a repeated init rebuilds the list instead of appending a second
        // copy.
        uiDropdown.tmp_dropdown.ClearOptions();
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        if (type == DSF_DropdownType.Operator) {
            if (showComparisonOperators) {
                options.Add(new TMP_Dropdown.OptionData("="));
                options.Add(new TMP_Dropdown.OptionData("!="));
                options.Add(new TMP_Dropdown.OptionData(">"));
                options.Add(new TMP_Dropdown.OptionData("<"));
                options.Add(new TMP_Dropdown.OptionData(">="));
                options.Add(new TMP_Dropdown.OptionData("<="));
            }
            // With both flags false an Operator dropdown ends up with no options.
            if (showMathOperators) {
                options.Add(new TMP_Dropdown.OptionData("+"));
                options.Add(new TMP_Dropdown.OptionData("-"));
                options.Add(new TMP_Dropdown.OptionData("*"));
                options.Add(new TMP_Dropdown.OptionData("/"));
                options.Add(new TMP_Dropdown.OptionData("^"));
                options.Add(new TMP_Dropdown.OptionData("%"));
                options.Add(new TMP_Dropdown.OptionData(PoMgr._po("DSF_DD_AND", "AND")));
                options.Add(new TMP_Dropdown.OptionData(PoMgr._po("DSF_DD_OR", "OR")));
                options.Add(new TMP_Dropdown.OptionData(PoMgr._po("DSF_DD_XOR", "XOR")));
            }
        }
        else if (type == DSF_DropdownType.OutputValue) {
            options.Add(new TMP_Dropdown.OptionData(PoMgr._po("DSF_DD_CONST", "Constant")));
            options.Add(new TMP_Dropdown.OptionData(PoMgr._po("DSF_DD_INPUT", "Input")));
        }
        uiDropdown.tmp_dropdown.AddOptions(options);
    }

    public void onValueChanged() {
        uint valueOffs = 0;
        if (type == DSF_DropdownType.Operator) {
            // Example: with only math shown, picking "*" gives index 2, and 2 + 6 = 8, the code
            // getStrFromOperator maps to "*".
            if (!showComparisonOperators) valueOffs = 6; // if we dont show comparison operators we also need to offset our values by 6
        }
        parent.onDropdownChange(this, (uint)uiDropdown.tmp_dropdown.value + valueOffs);
    }

    public void setValue(byte value) {
        if (type == DSF_DropdownType.Operator) {
            // Reverse of onValueChanged: code 8 becomes index 2 when comparisons are hidden.
            if (!showComparisonOperators) value -= 6; // if we dont show comparison operators we need to offset our values by 6
        }
        // No notify, so setting the value from code does not report a change to the parent.
        uiDropdown.tmp_dropdown.SetValueWithoutNotify((int)value);
    }

    /// <summary>
    /// Codes 0 and 1 follow the OutputValue option order; any other code gives an empty string.
    /// </summary>
    public static string getStrFromOutputType(byte outputType) {
        switch (outputType) {
            case 0: return PoMgr._po("DSF_DD_CONST", "Constant");
            case 1: return PoMgr._po("DSF_DD_INPUT", "Input");
        }
        return "";
    }

    /// <summary>
    /// Codes above 14 return an empty string.
    /// </summary>
    public static string getStrFromOperator(byte dsOperator) {
        switch (dsOperator) {
            case 0: return "=";
            case 1: return "!=";
            case 2: return ">";
            case 3: return "<";
            case 4: return ">=";
            case 5: return "<=";
            case 6: return "+";
            case 7: return "-";
            case 8: return "*";
            case 9: return "/";
            case 10: return "^";
            case 11: return "%";
            case 12: return PoMgr._po("DSF_DD_AND", "AND");
            case 13: return PoMgr._po("DSF_DD_OR", "OR");
            case 14: return PoMgr._po("DSF_DD_XOR", "XOR");
        }
        return "";
    }
}
