/*
 * Sums the bytes that the game server and the client report for each frame and, about once a
 * second, publishes those sums as per-second rates shown in the editor panel.
 */
using RENMETIX;
using UnityEngine;

public class BerylProfilingSystem : RENMETIX.SystemManager.System {
  public override void OnAddedToWorld() {}
  float timer = 0;
  float sentBytesPerSecondInProgress = 0;
  float receivedBytesPerSecondInProgress = 0;
  float sentBytesPerSecond = 0;
  float receivedBytesPerSecond = 0;
    
  [EventHandler]
  void handle(OnLateUpdate _) {
    // Either endpoint may be absent; a session with both a server and a client adds both to the
    // same totals.
    if (GameRoot.getSingleton().GameServer != null) {
      sentBytesPerSecondInProgress += GameRoot.getSingleton().GameServer.bytesSentThisFrame;
      receivedBytesPerSecondInProgress += GameRoot.getSingleton().GameServer.bytesReceivedThisFrame;
    }
    
    if (GlobalStateManager.singleton.berylClient != null) {
      sentBytesPerSecondInProgress += GlobalStateManager.singleton.berylClient.bytesSentThisFrame;
      receivedBytesPerSecondInProgress += GlobalStateManager.singleton.berylClient.bytesReceivedThisFrame;
    }
    
    timer += Time.deltaTime;
    if (timer > 1.0f) {
      // Subtracting keeps the overshoot, so a timer of 1.02 starts the next window at 0.02 instead
      // of dropping it.
      timer -= 1.0f;
      
      sentBytesPerSecond = sentBytesPerSecondInProgress;
      sentBytesPerSecondInProgress = 0;

      receivedBytesPerSecond = receivedBytesPerSecondInProgress;
      receivedBytesPerSecondInProgress = 0;
    }
  }

  public override void DrawEditor(EditorGUI gui) {
    gui.Text("Sent bytes per second: " + sentBytesPerSecond);
    gui.Text("Received bytes per second: " + receivedBytesPerSecond);
  }
}
