/*
 * Holds all registered pools. It fills each pool to its initial size when a game load completes,
 * tops up one object per RegeneratePools call, and refills every pool on demand from an editor
 * button. The refill runs in the next late update.
 */
using C3.Profiling;
using System.Collections.Generic;

public sealed class GameObjectPoolSystem : RENMETIX.SystemManager.System
{
    public GameObjectPoolSystem registerPool(GameObjectPool pool) {
        pools.Add(pool);
        // Returns itself so that registrations can be chained.
        return this;
    }

    private static class Markers
    {
        public static readonly ProfilerMarker debugFillPool = new ProfilerMarker("debugFillPool");
        public static readonly ProfilerMarker fillPoolsToInitSize = new ProfilerMarker("fillPoolsToInitSize");
    }

    private bool debugFillPool = false;

    private List<GameObjectPool> pools = new List<GameObjectPool>();

    private void debugFillPools() {
        if (debugFillPool) {
            using (Markers.debugFillPool.Auto()) {
                foreach (GameObjectPool pool in pools) {
                    pool.debugFillPool();
                }
                // The flag is cleared, so each button press causes one refill.
                debugFillPool = false;
            }
        }
    }

    [EventHandler]
    void Handle(OnLateUpdate evt) {
        debugFillPools();
    }

    public void RegeneratePools() {
        foreach (GameObjectPool pool in pools) {
            if(!pool.regenerate()) {
                // Stops at the first pool that created an object, so each call adds at most one
                // object. Pools earlier in the list are topped up first.
                return;
            }
        }
    }

    [EventHandler]
    void handle(OnGameLoadCompleted evt) {
        using (Markers.fillPoolsToInitSize.Auto()) {
            foreach (GameObjectPool pool in pools) {
                pool.fillPoolToInitSize();
            }
        }
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui) {
        if (gui.Button( "Rebuild Pools" ) ) {
            debugFillPool = true;
        }

        foreach (GameObjectPool p in pools) {
            p.drawEditor( gui );
        }
    }
}
