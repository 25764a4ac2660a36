using System.Runtime.InteropServices;


/// <summary>
/// Scene object for a large construction site; its polling and completion state come from the
/// native library.
/// </summary>
public class SuperBuildingConstructionSiteGO : BuildableObjectGO, IHasScreenPanelManager {
    public ScreenPanelManager _screenPanelManager;

    public ScreenPanelManager ScreenPanelManager {
        get => _screenPanelManager;
    }

    //FoundryNative call to querry polling data
    [DllImport("FoundryNative", EntryPoint = "superBuildingEntity_queryConstructionPollingData")]
    public static extern IOBool superBuildingEntity_queryConstructionPollingData(ulong entityId, ref SuperBuildingConstructionUpdateData data);

    // FoundryNative call to get if the construction is finish or not
    [DllImport("FoundryNative", EntryPoint = "superBuildingEntity_isConstructionFinished")]
    public static extern IOBool superBuildingEntity_isConstructionFinished(ulong entityId);
} //End of class SuperBuildingConstructionSiteGO
