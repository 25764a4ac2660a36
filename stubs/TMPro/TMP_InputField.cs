// Stand-in for TextMesh Pro's TMP_InputField: keeps its text; a change raises onValueChanged, selection raises onSelect/onDeselect, leaving the field raises onEndEdit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable, IPointerClickHandler
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SelectionEvent : UnityEvent<string>
		{
		}

		private string m_Text = "";
		private bool m_Focused;

		public TMP_Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		public ContentType contentType;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SelectionEvent onSelect = new SelectionEvent();
		public SelectionEvent onDeselect = new SelectionEvent();

		public bool isFocused => m_Focused;

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public float pointSize
		{
			get { return textComponent != null ? textComponent.fontSize : 0f; }
			set
			{
				if (textComponent != null)
					textComponent.fontSize = value;
				if (placeholder is TMP_Text placeholderText)
					placeholderText.fontSize = value;
			}
		}

		public void SetTextWithoutNotify(string input)
		{
			SetText(input, false);
		}

		private void SetText(string value, bool sendCallback)
		{
			// Characters are not checked against the content type here, while TextMesh Pro drops,
			// for example, letters given to an IntegerNumber field.
			value = value ?? "";
			if (characterLimit > 0 && value.Length > characterLimit)
				value = value.Substring(0, characterLimit);
			if (m_Text == value)
				return;
			m_Text = value;
			if (textComponent != null)
				textComponent.text = contentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
			if (sendCallback)
				onValueChanged.Invoke(m_Text);
		}

		public void SetGlobalFontAsset(TMP_FontAsset fontAsset)
		{
			if (textComponent != null)
				textComponent.font = fontAsset;
			if (placeholder is TMP_Text placeholderText)
				placeholderText.font = fontAsset;
		}

		public void ActivateInputField()
		{
			// Focus is taken at once and needs no text component or font here, while TextMesh Pro
			// waits for its next update and does nothing without a text component that has a font.
			if (IsActive() && IsInteractable())
				m_Focused = true;
		}

		private void DeactivateInputField()
		{
			if (!m_Focused)
				return;
			m_Focused = false;
			onEndEdit.Invoke(m_Text);
		}

		// The caret is not drawn: there is nothing to move.
		public void MoveTextEnd(bool shift)
		{
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			ActivateInputField();
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			onSelect.Invoke(m_Text);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			onDeselect.Invoke(m_Text);
			base.OnDeselect(eventData);
		}
	}
}
