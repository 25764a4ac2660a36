public static class GameDataManager
{
	/// <summary>
	/// What an interactable object's customData01 names; Character.interactableObjectGenericEventCallback
	/// reads 1 on a train vehicle as one of its couplings.
	/// </summary>
	public enum InteractableTypeEnum : ulong
	{
		Train = 1,
	}
}
