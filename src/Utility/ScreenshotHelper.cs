using System.Collections;
using System.IO;
using UnityEngine;

namespace Utility
{
    // utility class for taking basic and professional screenshots
    public class ScreenshotHelper : MonoBehaviour
    {
        protected static ScreenshotHelper instance;

        /// <summary>
        /// Takes a regular, low res screenshot of the screen
        /// </summary>
        public static void CaptureScreenshot(int screenshotSize = 1, string postName = "")
        {
            string fileName = GetNewScreenshotPath(postName);
            
            // The capture is only queued here; the file is written at the end of the frame, so it
            // is not on disk when this method returns.
            ScreenCapture.CaptureScreenshot(fileName, screenshotSize);
            
            string shortName = Path.GetFileName(fileName);
            // The logged path comes from the bare file name, so it resolves against the working
            // directory rather than the screenshot directory.
            Debug.Log($"Captured Screenshot {Path.GetFullPath(shortName)} at {Screen.width * screenshotSize} x {Screen.height * screenshotSize}");
        }

        public static string GetScreenshotDirectory()
        {
            return DirectoryUtility.GetRelativeDirectoryPath("Screenshots");
        }

        public static string GetNewScreenshotPath(string postName = "")
        {
            string screenshotDirectory = GetScreenshotDirectory();
            
            string datetimestr = System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff");
            // The directory string is joined without a separator, so it must already end in one.
            // The millisecond timestamp keeps two captures in the same second apart, e.g.
            // "2024-01-02_03-04-05-678-noui.png".
            return screenshotDirectory + datetimestr + postName + ".png";
        }

        /// <summary>
        /// Captures a very high res screenshot without the UI
        /// </summary>
        public static void CapturePromotionalScreenshot(int screenshotSize)
        {
            // Coroutines need a live scene to run, so outside play mode nothing is captured.
            if (!Application.isPlaying)
            {
                Debug.LogError("Cannot take Promotional Screenshots when not running the game");
                return;
            }

            // Create a new empty GameObject to attach this script to
            if (instance == null)
            {
                // A hidden helper object is created on first use and reused afterwards, so
                // repeated calls never stack up extra objects.
                var g = new GameObject("ScreenshotHelper");
                instance = g.AddComponent<ScreenshotHelper>();
            }
            
            instance.StartCoroutine(instance.CaptureAdvancedScreenshot(screenshotSize));
        }

        /// <summary>
        /// The LOD bias is raised before both captures and put back only at the end. If the
        /// coroutine is stopped partway, the raised bias stays in place.
        /// </summary>
        protected IEnumerator CaptureAdvancedScreenshot(int screenshotSize = 1)
        {
            // save the players existing lod bias value
            float existing_lod_bias = QualitySettings.lodBias;
            // bumping the lod bias up high will force the engine to use the highest lod model
            QualitySettings.lodBias = 100f;

            // wait for the lod override to kick in
            yield return new WaitForEndOfFrame();
            
            CaptureScreenshot(screenshotSize);

            GameRoot gr = GameRoot.getSingleton();
            if (gr)
            {
                GameObject uiRoot = gr.uiRootGameObject;
                // The UI-less pass only runs when the UI is already showing, so a hidden UI is
                // never switched on by this.
                if (uiRoot.activeSelf)
                {
                    // wait enough time that the UI has a chance to refresh
                    yield return new WaitForSeconds(0.5f);

                    // hide the UI
                    uiRoot.SetActive(false);

                    // wait for at least 2 end of frames to ensure that the UI has a chance to be hidden
                    yield return new WaitForEndOfFrame();
                    // A single end-of-frame wait can still capture the last frame drawn with the
                    // UI.
                    yield return new WaitForEndOfFrame();
                    
                    CaptureScreenshot(screenshotSize, "-noui");
     
                    // wait enough time we can still see the UI and inspect that it is hidden
                    yield return new WaitForSeconds(0.5f);
                    
                    // show the UI 
                    uiRoot.SetActive(true);
                }
            }
            
            // restore the user preferences for the LOD 
            QualitySettings.lodBias = existing_lod_bias;
        }   
    }
}
