// Stand-in for the engine's UnityEngine.UI Selectable and ColorBlock: keeps interactable and its pointer/selection state; navigation follows positions.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color selectedColor;
		public Color disabledColor;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = new Color32(255, 255, 255, 255),
			highlightedColor = new Color32(245, 245, 245, 255),
			pressedColor = new Color32(200, 200, 200, 255),
			selectedColor = new Color32(245, 245, 245, 255),
			disabledColor = new Color32(200, 200, 200, 128),
			fadeDuration = 0.1f
		};
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		protected enum SelectionState
		{
			Normal,
			Highlighted,
			Pressed,
			Selected,
			Disabled
		}

		private static readonly List<Selectable> s_Selectables = new List<Selectable>();

		private bool m_Interactable = true;
		private bool isPointerInside;
		private bool isPointerDown;
		private bool hasSelection;

		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
					return;
				m_Interactable = value;
				if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
				EvaluateAndTransitionToSelectionState();
			}
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
					return SelectionState.Disabled;
				if (isPointerDown)
					return SelectionState.Pressed;
				if (hasSelection)
					return SelectionState.Selected;
				if (isPointerInside)
					return SelectionState.Highlighted;
				return SelectionState.Normal;
			}
		}

		public virtual bool IsInteractable()
		{
			// Only the interactable flag counts here; Unity's Selectable also stops interacting
			// under a parent CanvasGroup whose interactable is false.
			return m_Interactable;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Selectables.Add(this);
			EvaluateAndTransitionToSelectionState();
		}

		protected override void OnDisable()
		{
			s_Selectables.Remove(this);
			isPointerInside = isPointerDown = hasSelection = false;
			base.OnDisable();
		}

		private void EvaluateAndTransitionToSelectionState()
		{
			if (IsActive())
				DoStateTransition(currentSelectionState, false);
		}

		// Drawing does nothing: the state's colour goes to the target graphic, which keeps nothing of a tint.
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
		}

		// The nearest selectable whose centre lies in the direction, as the automatic navigation finds it.
		private Selectable FindSelectable(Vector3 dir)
		{
			// Unity starts from the point on this selectable's rect edge in that direction, turns
			// the direction by the transform's rotation and measures to each candidate's rect
			// centre; here both ends are transform positions and the direction is a world axis.
			Vector3 origin = transform.position;
			Selectable best = null;
			float bestScore = float.NegativeInfinity;
			foreach (Selectable selectable in s_Selectables)
			{
				if (selectable == this || !selectable.IsInteractable() || !selectable.IsActive())
					continue;
				Vector3 offset = selectable.transform.position - origin;
				float dot = Vector3.Dot(dir, offset);
				if (dot <= 0f)
					continue;
				float score = dot / offset.sqrMagnitude;
				if (score > bestScore)
				{
					bestScore = score;
					best = selectable;
				}
			}
			return best;
		}

		public virtual Selectable FindSelectableOnLeft() => FindSelectable(Vector3.left);
		public virtual Selectable FindSelectableOnRight() => FindSelectable(Vector3.right);
		public virtual Selectable FindSelectableOnUp() => FindSelectable(Vector3.up);
		public virtual Selectable FindSelectableOnDown() => FindSelectable(Vector3.down);

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			// Unity's Selectable also skips selecting when its navigation mode is None; this stub
			// has no navigation setting, so every interactable one is selected.
			if (IsInteractable() && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			isPointerDown = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
			EvaluateAndTransitionToSelectionState();
		}
	}
}
