/// <summary>
/// Which inventory view a modular building opens.
/// </summary>
public static class ModularBuildable
{
    public enum ModularBuilding_viewType
    {
        ModularBuilding_viewType_Storage,
        ModularBuilding_viewType_Workbench,
        ModularBuilding_viewType_TrainStation,
        ModularBuilding_viewType_CreativeMode,
    }
}
