// Stand-in for TextMesh Pro's TMP_Dropdown: keeps its options and value; a value change raises onValueChanged. No list is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public Sprite image;

			public OptionData(string text)
			{
				this.text = text;
			}

			public OptionData(string text, Sprite image)
			{
				this.text = text;
				this.image = image;
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		private List<OptionData> m_Options = new List<OptionData>();
		private int m_Value;

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value; }
		}

		public int value
		{
			get { return m_Value; }
			set { Set(value, true); }
		}

		public void SetValueWithoutNotify(int input)
		{
			Set(input, false);
		}

		private void Set(int input, bool sendCallback)
		{
			if (options.Count == 0)
				return;
			// The value is clamped to 0 through Count - 1 here, while TextMesh Pro lets it go to
			// -1 when the dropdown has a placeholder.
			int newValue = Mathf.Clamp(input, 0, options.Count - 1);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			if (sendCallback)
				onValueChanged.Invoke(m_Value);
		}

		public void AddOptions(List<OptionData> newOptions)
		{
			options.AddRange(newOptions);
		}

		public void AddOptions(List<string> newOptions)
		{
			foreach (string option in newOptions)
				options.Add(new OptionData(option));
		}

		public void ClearOptions()
		{
			options.Clear();
			m_Value = 0;
		}
	}
}
