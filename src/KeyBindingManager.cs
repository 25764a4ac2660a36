/// <summary>
/// Keyboard modifiers named by what they do, as GlobalStateManager.checkForKeyboardModifier reads them.
/// </summary>
public static class KeyBindingManager
{
    public static class KeyboardModifier
    {
        public const GlobalStateManager.KeyboardModifier BUILDING_SHOW_COVERAGE = GlobalStateManager.KeyboardModifier.SHIFT_HELD;
    }
}
