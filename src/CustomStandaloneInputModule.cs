/*
 * Exposes the protected pointer data for the left mouse button; the dictionary indexer throws if
 * no entry exists for it yet.
 */
using UnityEngine.EventSystems;

public class CustomStandaloneInputModule : StandaloneInputModule
{
	public PointerEventData GetPointerData()
	{
		return m_PointerData[kMouseLeftId];
	}
}
