/*
 * Runs LiquidChunk's simulation for 40 steps on two liquid types. After every step it checks that
 * each type's total is unchanged and that a cell has an amount exactly when it has a content type.
 * At the end the liquid must lie only in the bottom layer and have spread sideways.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LiquidTests
{
	[Fact]
	public void LiquidFallsAndSpreadsWithoutBeingMadeOrLost()
	{
		var amounts = new byte[LiquidChunk.numCells];
		var contents = new byte[LiquidChunk.numCells];
		var chunk = new LiquidChunk(1UL, amounts, 0, contents, 0, null);
		// Cells (2,5,2) and (2,4,2) get 255 of type 1 each, making 510. Cells (5,0,5) and (6,3,6)
		// get 200 and 90 of type 2, making 290.
		chunk.setLiquidCell(2, 5, 2, 1, 255);
		chunk.setLiquidCell(2, 4, 2, 1, 255);
		chunk.setLiquidCell(5, 0, 5, 2, 200);
		chunk.setLiquidCell(6, 3, 6, 2, 90);
		var size = new Vector3Int(8, 8, 8);
		var newAmounts = new byte[LiquidChunk.numCells];
		var newContents = new byte[LiquidChunk.numCells];
		int total(byte type) => Enumerable.Range(0, LiquidChunk.numCells).Where(i => contents[i] == type).Sum(i => amounts[i]);

		for (int step = 0; step < 40; step++)
		{
			chunk.simulate(Vector3Int.zero, size, new Vector3Int(LiquidChunk.length, LiquidChunk.height, LiquidChunk.length), null, null, null, null, newAmounts, newContents, out var min, out var max, out bool active);
			// The new arrays are copied back only when the step reports activity, and only within
			// its min and max bounds.
			if (active)
				chunk.copyNewSimulatedDataToOriginalArray(min, max, newAmounts, newContents);
			Assert.Equal(510, total(1));
			Assert.Equal(290, total(2));
			Assert.DoesNotContain(Enumerable.Range(0, LiquidChunk.numCells), i => (amounts[i] == 0) != (contents[i] == 0));
		}
		// Indices are x + 32 * z + 32 * 32 * y, so this is the top starting cell (2,5,2), now
		// emptied.
		Assert.Equal(0, amounts[2 + 2 * 32 + 5 * 32 * 32]);
		Assert.True(amounts[2 + 2 * 32] > 0 && amounts[3 + 2 * 32] > 0);
		// Every cell at y 1 or above must be empty.
		Assert.Equal(0, Enumerable.Range(0, LiquidChunk.numCells).Where(i => i / (32 * 32) > 0).Sum(i => amounts[i]));
	}
}
