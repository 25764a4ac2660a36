using System.IO;
using UnityEngine;

namespace Utility
{
    // utility class for the folders beside the game's own files
    public static class DirectoryUtility
    {
        /// <summary>
        /// The named folder in the game's folder (the parent of its data folder), ending in a
        /// separator so a file name can be appended. The folder is created when it is missing.
        /// </summary>
        public static string GetRelativeDirectoryPath(string directoryName)
        {
            string path = Path.Combine(Path.GetDirectoryName(Application.dataPath), directoryName) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
