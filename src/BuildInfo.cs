/// <summary>
/// Static build metadata inherited by AppVersion: demo and experimental flags, revision number and
/// text, build time and branch.
/// </summary>
public class BuildInfo
{
    public static bool isDemo = false;
    public static bool isExperimental = false;

    public static int kRevision = 16455;
    public static string kRevisionString = "16455";
    public static string kDate = "Wed, Aug 14, 2024 08:39:04";
    public static ulong kBuildEpochTime = 1723649944;
    public static string kBranch = "production";
}
