// Stand-in for the engine's UnityEngine.UI InputField: keeps its text; a click or the selection focuses it, leaving the selection unfocuses it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		private bool m_Focused;

		public string text { get; set; } = "";

		public bool isFocused => m_Focused;

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
				m_Focused = true;
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			if (IsActive() && IsInteractable())
				m_Focused = true;
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			m_Focused = false;
			base.OnDeselect(eventData);
		}
	}
}
