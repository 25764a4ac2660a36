using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Facts about the machine that the engine does not give.
/// </summary>
public static class OSUtil
{
    /// <summary>
    /// The number of graphics cards: the DRM card devices on Linux, otherwise the one the engine
    /// renders with.
    /// </summary>
    public static int getGpuCount()
    {
        const string drmPath = "/sys/class/drm";
        if (!Directory.Exists(drmPath))
        {
            return 1;
        }
        int count = 0;
        foreach (string entry in Directory.GetFileSystemEntries(drmPath))
        {
            if (Regex.IsMatch(Path.GetFileName(entry), @"^card\d+$"))
            {
                count++;
            }
        }
        return count;
    }
}
