// Stand-in for the engine's UnityEngine.EventSystems EventSystem: keeps the selection; raycasts hit nothing.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		private GameObject m_CurrentSelected;
		private bool m_SelectionGuard;

		public static EventSystem current => m_EventSystems.Count > 0 ? m_EventSystems[0] : null;

		public GameObject currentSelectedGameObject => m_CurrentSelected;

		protected override void OnEnable()
		{
			base.OnEnable();
			m_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			m_EventSystems.Remove(this);
			base.OnDisable();
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			// A call made while a selection is running is dropped without a word here, while
			// Unity's EventSystem also logs an error for it.
			if (m_SelectionGuard || selected == m_CurrentSelected)
				return;
			m_SelectionGuard = true;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		// Nothing is drawn, so no graphic lies under a pointer.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		public bool IsPointerOverGameObject()
		{
			return false;
		}
	}
}
