/*
 * Checks a Quadtree<string> over 64 by 64 from -32,-32 holding a 5 by 5 grid of boxes: insertion,
 * point lookups at box edges, overlap queries and removal.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuadtreeTests
{
	[Fact]
	public void BoxesAreFoundByPointAndOverlapAcrossSubdivisions()
	{
		var tree = new Quadtree<string>(-32, -32, 64, 64);
		var boxes = new Dictionary<string, AABB3D>();
		for (int i = 0; i < 25; i++)
		{
			string name = "b" + i;
			// Box i lies at column i % 5 and row i / 5, 12 apart; b6 covers x -18..-16, y 10..11,
			// z -18..-7, so x -15, y 12 and z -6 miss it.
			boxes[name] = new AABB3D(-30 + (i % 5) * 12, 10, -30 + (i / 5) * 12, 3, 2, 12);
			Assert.True(tree.insert(name, boxes[name]));
		}
		Assert.False(tree.insert("outside", new AABB3D(32, 0, 0, 4, 4, 4)));

		Assert.Equal("b6", tree.queryPointXYZ(new Vector3Int(-18, 10, -18)));
		Assert.Equal("b6", tree.queryPointXYZ(new v3i(-16, 11, -7)));
		Assert.Null(tree.queryPointXYZ(new Vector3Int(-15, 10, -18)));
		Assert.Null(tree.queryPointXYZ(new Vector3Int(-18, 12, -18)));
		Assert.Equal("b11", tree.queryPointXYZ(new Vector3Int(-18, 10, -6)));

		var found = new List<string>();
		tree.queryAABB3D(new AABB3D(-15, 0, -20, 10, 11, 12), found);
		Assert.Equal(new[] { "b2", "b7" }, found.Distinct().OrderBy(n => n));
		found.Clear();
		// Height 10 ends the query at y 9, below the boxes at y 10.
		tree.queryAABB3D(new AABB3D(-15, 0, -20, 10, 10, 12), found);
		Assert.Empty(found);

		tree.removeObject(boxes.Keys.First(n => n == "b6"), boxes["b6"]);
		Assert.Null(tree.queryPointXYZ(new Vector3Int(-18, 10, -18)));
		Assert.Equal("b7", tree.queryPointXYZ(new Vector3Int(-6, 10, -18)));
	}
}
