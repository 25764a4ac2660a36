/*
 * One row of the mod list: it shows a mod's title, description, thumbnail and enabled toggle, and
 * works out a State from the enabled flag, load errors and dependencies. Dependencies are other
 * rows keyed by string, with null for ones not found. checkDependencies walks them recursively to
 * report the first disabled, missing or cyclic one. gatherDependencyText renders the same graph as
 * an indented tooltip. updateState colors the row and shows an error line, raising onStateChanged
 * only when the state changes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using RENMETIX.ModKit;

public class ModListEntry : MonoBehaviour
{
    #region Event Stuff

    [HideInInspector]
    public UnityEvent onToggle  = new UnityEvent();
    [HideInInspector]
    public UnityEvent onMoved   = new UnityEvent();
    [HideInInspector]
    public UnityEvent onStateChanged = new UnityEvent();

    #endregion Event Stuff
    #region Public Variables

    public UIText       uiText_title            = null;
    public UIToggle     uiToggle_enabled        = null;
    public UIText       uiText_description      = null;
    public UIText       uiText_error            = null;
    public UIButton     uiButton_settings       = null;
    public UIButton     uiButton_settings_compact = null;
    public RawImage     uiImage_thumbnail       = null;
    public TooltipTrigger tooltip_dependencies  = null;
    public Image        background              = null;
    public Outline      outline                 = null;
    public ModListEntryDragHandle dragHandle    = null;
    public GameObject   thumbnailContainer      = null;

    [Header("Color Sets")]
    public ColorSet     colorSet_foreground;
    public ColorSet     colorSet_background;
    public ColorSet     colorSet_outline;
    public ColorSet     colorSet_error;

    #endregion Public Variables
    #region Properties

    public bool isModEnabled {
        get {
            return _isModEnabled;
        }
    }

    public int siblingIndex {
        get {
            return transform.GetSiblingIndex();
        }
    }

    public Mod mod { get; private set; }

    #endregion Properties

    /// <summary>
    /// Sets the toggle without notifying, so no onToggle fires during setup. Colors use whatever
    /// currentState holds, which for a new row is Valid, the enum default, until updateState runs.
    /// The settings buttons are left for setCompacted to set.
    /// </summary>
    public void initData(IDragScroller dragScroller,Mod mod, bool isEnabled)
    {
        this.mod = mod;
        _isModEnabled = isEnabled;

        uiText_title.setText(mod.modInfo.displayName);
        uiToggle_enabled.toggle.SetIsOnWithoutNotify(isEnabled);
        uiText_description.setText(mod.modInfo.description);
        uiText_description.gameObject.SetActive(!string.IsNullOrEmpty(mod.modInfo.description));

        var thumbnailTex = mod.modInfo.thumbnailTexture;
        // Without a thumbnail, the image keeps the texture it already has.
        if (thumbnailTex != null) {
            uiImage_thumbnail.texture = thumbnailTex;
        }

        tooltip_dependencies.gameObject.SetActive(false);
        uiText_error.gameObject.SetActive(false);

        applyStateColors();

        if (dragHandle != null)
        {
            dragHandle.init(dragScroller);
        }
    }

    private bool shouldShowSettingsButton() {
        return mod != null && mod.modSettings != null && mod.modSettings.hasVisibleGroups;
    }

    /// <summary>
    /// Stores the map by reference, so later changes to it are seen by the checks.
    /// updateDependencyText needs it set.
    /// </summary>
    public void setDependencies(Dictionary<string, ModListEntry> dependencies)
    {
        this.dependencies = dependencies;
    }

    public void updateDependencyText()
    {
        // With no dependencies, the tooltip stays hidden as initData left it.
        if (dependencies.Count == 0)
        {
            return;
        }

        _cache_visited.Clear();

        StringBuilder stringBuilder = new StringBuilder();
        // For A needing B and B needing C, the output is "- B" then "  - C"; the indent grows by
        // the tab at each level.
        gatherDependencyText(stringBuilder, _cache_visited, "- ", "  ");

        tooltip_dependencies.gameObject.SetActive(true);
        tooltip_dependencies.tooltipText = string.Format("Depends On:\n{0}", stringBuilder);
    }

    /// <summary>
    /// visited holds only the rows on the current path: each row adds itself before descending and
    /// removes itself afterwards. A shared dependency is therefore printed under every row that
    /// needs it, and only a real loop prints the cycle line, which also ends that branch.
    /// </summary>
    private void gatherDependencyText(StringBuilder stringBuilder, HashSet<ModListEntry> visited, string indent = "", string tab = "  ")
    {
        if (visited.Contains(this))
        {
            stringBuilder.AppendLine(indent + "<color=red>Cycle detected!</color>");
            return;
        }

        foreach(var dependency in dependencies)
        {
            if (dependency.Value == null)
            {
                // A dependency that was not found shows its key in red, with nothing below it.
                stringBuilder.AppendLine(indent + "<color=red>" + dependency.Key + "</color>");
                continue;
            }

            if (dependency.Value.currentState == State.Valid)
            {
                stringBuilder.AppendLine(indent + dependency.Value.mod.modInfo.displayName);
            }
            else
            {
                // Yellow marks a dependency whose own state is not Valid, as of its last
                // updateState.
                stringBuilder.AppendLine(indent + "<color=yellow>" + dependency.Value.mod.modInfo.displayName + "</color>");
            }

            visited.Add(this);
            dependency.Value.gatherDependencyText(stringBuilder, visited, (tab + indent), tab);
            visited.Remove(this);
        }
    }

    public void onToggle_enabled(bool state)
    {
        _isModEnabled = state;
        onToggle.Invoke();
        updateState();
    }

    public void onClick_settings()
    {
        if (mod.modSettings == null)
        {
            return;
        }

        // The list frame is hidden while settings are open and is reshown through the callback
        // given to the settings frame.
        ModListFrame.hideFrame();
        ModSettingsFrame.showFrame(mod.modSettings, ModListFrame.reshowFrame);
    }

    /// <summary>
    /// Disabled takes precedence. An enabled mod with load errors becomes LoadError without its
    /// dependencies being checked.
    /// </summary>
    public void updateState()
    {
        State newState = State.Disabled;
        string failedDependency = null;
        if (_isModEnabled)
        {
            if (mod.hasErrors)
            {
                newState = State.LoadError;
            }
            else
            {
                _cache_visited.Clear();
                newState = checkDependencies(_cache_visited, out failedDependency);
            }
        }

        // Colors and the event change only with the state, but the error text below is set on
        // every call, since the failing dependency name can change while the state stays the same.
        if (newState != currentState)
        {
            currentState = newState;

            onStateChanged.Invoke();

            applyStateColors();
        }

        switch(currentState)
        {
            case State.Valid:
            case State.Disabled:
                uiText_error.gameObject.SetActive(false);
                break;
            case State.DependencyDisabled:
                uiText_error.gameObject.SetActive(true);
                uiText_error.setText(PoMgr._po("MODLIST_DEPENDENCY_DISABLED", "Dependency disabled: {0}", failedDependency));
                break;
            case State.DependencyNotFound:
                uiText_error.gameObject.SetActive(true);
                uiText_error.setText(PoMgr._po("MODLIST_DEPENDENCY_NOTFOUND", "Dependency not found: {0}", failedDependency));
                break;
            case State.DependencyCycle:
                uiText_error.gameObject.SetActive(true);
                uiText_error.setText(PoMgr._po("MODLIST_DEPENDENCY_CYCLE", "Cyclic dependency found: {0}", failedDependency));
                break;
            case State.LoadError:
                uiText_error.gameObject.SetActive(true);
                uiText_error.setText(PoMgr._po("MODLIST_LOAD_ERROR", "Error while loading mod"));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Compact mode hides the description, thumbnail and large settings button. Either settings
    /// button appears only when the mod has settings with visible groups.
    /// </summary>
    public void setCompacted(bool isCompacted)
    {
        if (isCompacted)
        {
            uiText_description.gameObject.SetActive(false);
            thumbnailContainer.SetActive(false);
            uiButton_settings.gameObject.SetActive(false);
            uiButton_settings_compact.gameObject.SetActive(shouldShowSettingsButton());
        }
        else
        {
            uiText_description.gameObject.SetActive(!string.IsNullOrEmpty(mod.modInfo.description));
            thumbnailContainer.SetActive(true);
            uiButton_settings.gameObject.SetActive(shouldShowSettingsButton());
            uiButton_settings_compact.gameObject.SetActive(false);
        }
    }

    private void applyStateColors()
    {
        background.color    = colorSet_background.colorForState(currentState);
        uiText_title.setTextColor(colorSet_foreground.colorForState(currentState));
        outline.effectColor = colorSet_outline.colorForState(currentState);
        uiText_error.setTextColor(colorSet_error.colorForState(currentState));
    }

    /// <summary>
    /// Returns the first failure in dictionary order. A dependency passes this level if it is
    /// enabled; its own dependencies are then checked recursively with the same path-only visited
    /// set. For a loop A -&gt; B -&gt; A checked from A: the innermost call finds A on the path and
    /// returns DependencyCycle with no name, B's level sets the name to "A", and A's level prepends
    /// "B", giving "B -&gt; A".
    /// </summary>
    private State checkDependencies(HashSet<ModListEntry> visited, out string failedDependency)
    {
        failedDependency = null;

        if (visited.Contains(this))
        {
            return State.DependencyCycle;
        }

        if (dependencies == null || dependencies.Count == 0)
        {
            return State.Valid;
        }

        foreach(KeyValuePair<string, ModListEntry> kvp in dependencies)
        {
            if (kvp.Value == null)
            {
                failedDependency = kvp.Key;
                return State.DependencyNotFound;
            }

            if (!kvp.Value.isModEnabled)
            {
                failedDependency = kvp.Value.mod.modInfo.displayName;
                return State.DependencyDisabled;
            }

            visited.Add(this);
            // The child's failedDependency is kept and, for a cycle, extended on the way out.
            State childDependenciesState = kvp.Value.checkDependencies(visited, out failedDependency);
            visited.Remove(this);

            if (childDependenciesState != State.Valid)
            {
                if (childDependenciesState == State.DependencyCycle)
                {
                    failedDependency = (failedDependency == null) ? kvp.Value.mod.modInfo.displayName : kvp.Value.mod.modInfo.displayName + " -> " + failedDependency;
                }

                return childDependenciesState;
            }
        }

        return State.Valid;
    }

    public void triggerMovedEvent()
    {
        onMoved.Invoke();
    }

    #region Private Variables

    /// <summary>
    /// New rows count as enabled until initData sets the flag.
    /// </summary>
    private bool        _isModEnabled = true;
    private State       currentState;
    private Dictionary<string, ModListEntry> dependencies;
    private HashSet<ModListEntry> _cache_visited = new HashSet<ModListEntry>();

    #endregion Private Variables

    #region Sub Types

    public enum State
    {
        Valid,
        Disabled,
        DependencyNotFound,
        DependencyDisabled,
        DependencyCycle,
        LoadError
    }

    [System.Serializable]
    public struct ColorSet
    {
        public Color valid;
        public Color disabled;
        public Color dependencyNotFound;
        public Color dependencyDisabled;
        public Color dependencyCycle;
        public Color loadError;

        public Color colorForState(State state)
        {
            switch (state)
            {
                case State.Valid: return valid;
                case State.Disabled: return disabled;
                case State.DependencyNotFound: return dependencyNotFound;
                case State.DependencyDisabled: return dependencyDisabled;
                case State.DependencyCycle: return dependencyCycle;
                case State.LoadError: return loadError;
                // Values outside the enum fall back to white.
                default: return Color.white;
            }
        }
    }

    #endregion
}
