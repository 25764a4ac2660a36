/*
 * Looks for mod loaders by checking whether a folder named after each loader exists under the
 * current working directory. It sets isUsingMods when any folder is found and logs one summary.
 * With BepInEx and MelonLoader present the log reads "Mods Detected:", then each name on its own
 * line, then a trailing newline. With none present it reads "Mods Detected: None".
 */
using System;
using System.IO;

using UnityEngine;

using PDX.SDK;

public static class ExternalModDetector
{
    public static bool isUsingMods = false;

    public static void DetectMods()
    {
        {
            // Reset first, so a repeated call reflects only the folders that exist now.
            isUsingMods = false;

            string modString = "Mods Detected:";
            foreach (Detector detector in modDetectors)
            {
                if (detector.detectfn())
                {
                    modString += "\n" + detector.name;
                    isUsingMods = true;
                }
            }

            if (!isUsingMods)
            {
                modString += " None";
            }
            else
            {
                modString += "\n";
            }

            Debug.Log(modString);
        }
    }
    private struct Detector
    {
        public string name;
        public Func<bool> detectfn;
    }

    /// <summary>
    /// Checked in this order, which is also the order the names appear in the log.
    /// </summary>
    private static Detector[] modDetectors = {
        new Detector {
            name = "BepInEx",
            detectfn = DetectBepInEx
        },
        new Detector {
            name = "ReiPatcher",
            detectfn = DetectReiPatcher
        },
        new Detector {
            name = "UnityInjector",
            detectfn = DetectUnityInjector
        },
        new Detector {
            name = "MelonLoader",
            detectfn = DetectMelonLoader
        }
    };

    public static bool DetectBepInEx()
    {
        return Directory.Exists("BepInEx");
    }

    public static bool DetectReiPatcher()
    {
        return Directory.Exists("ReiPatcher");
    }

    public static bool DetectUnityInjector()
    {
        return Directory.Exists("UnityInjector");
    }

    public static bool DetectMelonLoader()
    {
        return Directory.Exists("MelonLoader");
    }
}
