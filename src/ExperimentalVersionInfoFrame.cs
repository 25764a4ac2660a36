/*
 * Shows a build notice that destroys itself on start unless the build is experimental and running
 * on Standalone.
 */
using UnityEngine;

public class ExperimentalVersionInfoFrame : UIFrame
{
    void Start()
    {
      #pragma warning disable 0162
      if (!BuildInfo.isExperimental || AppVersion.GetPlatform() != "Standalone")
      {
        onClick_close();
      }
    }

    public void onClick_close()
    {
      Destroy(gameObject);
    }

    public override void iec_triggerFrameClose()
    {
      Destroy(gameObject);
    }
}
