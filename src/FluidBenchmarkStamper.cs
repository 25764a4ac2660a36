/*
 * Extension methods on FactoryStamper that build a fluid benchmark of 64 production lines in two
 * rows of 32. Each line gets a dug trench with a floor, biomass burners, a greenhouse fed and
 * drained by loaders and conveyors, and a water intake piped into a tank. Every sub-layout is
 * wrapped in pushState and popState so the cursor returns to the line's origin before moving on.
 */
using UnityEngine;

public static class FluidBenchmarkStamper {
    private static int NUM_FLUID_LINES = 32;
    private static int FLUID_LINE_WIDTH = 8;
    private static int DIG_DEPTH = 80;
    private static int DIG_HEIGHT = 8;

    public static FactoryStamper stampFluidBenchmark(this FactoryStamper stamper) {
        int fluidLineIdx = 0;
        // Shifts the start half the total width to the left (8*32/2 = 128), 80 back and one cell
        // down.
        stamper
            .left((FLUID_LINE_WIDTH * NUM_FLUID_LINES) / 2)
            .back(DIG_DEPTH * 2 / 2)
            .down(1);
        // Two rows; within a row each line steps 8 to the right, then popState returns to the row
        // start and forward(80) begins the next row.
        for (int i = 0; i < 2; ++i) {
            stamper.pushState();
            for (int line = 0; line < NUM_FLUID_LINES; ++line) {
                // fluidLineIdx keeps counting across rows, so the lines are numbered 0 to 63.
                stamper
                    .pushState()
                    .left(FLUID_LINE_WIDTH / 2)
                    .digHoleAndStampFloor()
                    .popState()
                    .pushState()
                    .fluidLine(fluidLineIdx++)
                    .popState()
                    .right(FLUID_LINE_WIDTH);
            }
            stamper.popState().forward(DIG_DEPTH);
        }

        return stamper;
    }

    /// <summary>
    /// Lays eight floor strips side by side, each starting one down and eight back from the line's
    /// left edge; each pass digs the 80 by 8 by 8 trench box and stamps 80 building parts in a row
    /// shifted i cells right.
    /// </summary>
    private static FactoryStamper digHoleAndStampFloor(this FactoryStamper stamper) {
        for (int i = 0; i < FLUID_LINE_WIDTH; ++i) {
            stamper
                .pushState()
                .down(1)
                .back(8)
                .pushState()
                .dig(DIG_DEPTH, DIG_HEIGHT, FLUID_LINE_WIDTH)
                .popState()
                .right(i)
                .bot("_base_building_part")
                .stamp(DIG_DEPTH)
                .popState();
        }
        return stamper;
    }

    private static FactoryStamper fluidLine(this FactoryStamper stamper, int fluidLineIdx) {
        int numSeedContainers = (fluidLineIdx % 30) + 1;
        // Order matters: fillItem, bot, recipe and inputLoader persist until changed or popped, so
        // each container, loader and conveyor picks up whatever was set last.
        return stamper
            .fillItem("_base_biomass")
            .bot("_base_biomass_burner")
            .pushState()
            .left(2)
            .stamp(8)
            .popState()
            .pushState()
            .left(1)
            .stamp(8)
            .popState()
            .pushState()
            .right(1)
            .stamp(8)
            .popState()
            .pushState()
            .right(2)
            .stamp(8)
            .popState()
            .pushState()
            .right(3)
            .stamp(8)
            .popState()
            .stamp(8)
            .clearFillItem()
            // <-- Crop storage
            .pushState()
            .right(2)
            // Input
            .bot("_base_logistic_container_i")
            .stamp(1)
            .clearFillItem()
            .inputLoader(true)
            .bot("_base_loader_1st_i")
            .stamp(1)
            .bot("_base_conveyor_i")
            .reverseOrientation()
            .stamp(2)
            .bot("_base_loader_1st_i")
            .inputLoader(false)
            .stamp(1)
            .popState()

            // Seed Plots
            .fillItem("_base_tropical_rainforest_seed_trees")
            .bot("_base_logistic_container_i")
            .stamp(1)
            .clearFillItem()
            .inputLoader(false)
            .bot("_base_loader_1st_i")
            .stamp(1)
            .bot("_base_conveyor_i")
            .stamp(2)
            .reverseOrientation()
            .bot("_base_loader_1st_i")
            .inputLoader(true)
            .stamp(1)
            .reverseOrientation()
            .orientXNeg()
            .left(1)
            .bot("_base_greenhouse_i")
            .recipe("_base_tropical_rainforest_seed_trees")
            .stamp(1)
            .orientZNeg()
            // Output
            .pushState()
            .right(1)
            .bot("_base_loader_1st_i")
            .inputLoader(true)
            .stamp(1)
            .reverseOrientation()
            .bot("_base_conveyor_i")
            .stamp(2)
            .reverseOrientation()
            .reverseOrientation()
            .bot("_base_loader_1st_i")
            .inputLoader(false)
            .stamp(1)
            .reverseOrientation()
            .fillItem("_base_ore_mineral_rock")
            .bot("_base_logistic_container_i")
            .stamp(1)
            .popState()

            // Tank and Pipes
            .pushState()
            .right(2)
            .up(3)
            .right(1)
            .bot("_base_pipe_straight")
            .stamp(numSeedContainers)
            .right(1)
            .bot("_base_tank_i")
            .stamp(1)
            .pushState()
            .down(1)
            .bot("_base_building_part")
            .back(7)
            .stamp(7)
            .back(7)
            .left(1)
            .stamp(7)
            .back(7)
            .left(1)
            .stamp(7)
            .popState()
            .left(1)
            .bot("_base_pipe_straight")
            .stamp(4)
            .bot("_base_pipe_intake_i")
            .euler(90.0f, 0.0f, 0.0f)
            .stamp(1)
            .euler(0.0f, 0.0f, 0.0f)
            .back(1)
            .liquid("_base_water")
            .spawnLiquid(1, 1, 1)
            .popState();
    }
}
