/*
 * Splits the XZ plane into 2048-wide tiles, each a Quadtree created on first access and kept in a
 * dictionary by tile coordinates. An object's boxes form a chain through next. Each box is
 * inserted into, or removed from, every tile under its four XZ corners. Point queries go straight
 * to one tile; box queries gather from the corner tiles and can strip duplicates by Id.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class QuadtreeArray<T> where T : class, IHasAABB3D, IHasUlongId 
{
	
	private Dictionary<ulong,Quadtree<T>> dict_quadtrees = new Dictionary<ulong,Quadtree<T>>();

	public void insert( T objectToInsert )
	{
		AABB3D currAABB = objectToInsert.aabb;
		while (currAABB != null)
		{
			foreach (var quadtree in getQuadtreesWithinAABB(currAABB))
				quadtree.insert( objectToInsert, currAABB );
			currAABB = currAABB.next;
		}
	}

	public void removeObject( T objectToRemove )
	{
		AABB3D currAABB = objectToRemove.aabb;
		while (currAABB != null)
		{
			foreach (var quadtree in getQuadtreesWithinAABB(currAABB))
				quadtree.removeObject( objectToRemove, currAABB );
			currAABB = currAABB.next;
		}
	}
	
	public T queryPointXYZ( Vector3Int pos  )
	{
		return getQuadtreeFromWorldCoords(pos.x, pos.z).queryPointXYZ(pos);
	}

	public T queryPointXYZ( v3i pos  )
	{
		return getQuadtreeFromWorldCoords(pos.x, pos.z).queryPointXYZ(pos);
	}

	public void queryAABB3D( AABB3D aabb, List<T> list_queryResult, bool removeDuplicates )
	{

		foreach (var quadtree in getQuadtreesWithinAABB(aabb))
		{
			quadtree.queryAABB3D( aabb, list_queryResult );
		}
		
		if(removeDuplicates)
		{
			int N = list_queryResult.Count;
			for (int i=0; i<N; ++i)
			{
				var item = list_queryResult[i];
				// Add returns false for an Id already seen. The last unchecked item then moves
				// into slot i, and i steps back to test it; the tail is trimmed after the loop.
				// Order is not kept, and items already in the list before this call are checked
				// too.
				if (!_hs_duplicateCheck.Add(item.Id))
					list_queryResult[i--] = list_queryResult[--N];
			}
			list_queryResult.RemoveRange(N, list_queryResult.Count-N);

			// cleanup so we don't leak memeory
			_hs_duplicateCheck.Clear();
		}
	}


	/// <summary>
	/// One list is shared by all calls: each call clears and refills it, so iteration must finish
	/// before the next call.
	/// </summary>
	private List<Quadtree<T>> list_affectedQuadtrees = new List<Quadtree<T>>(12);
	private List<Quadtree<T>> getQuadtreesWithinAABB( AABB3D aabb )
	{
		Vector2Int min = new Vector2Int(aabb.x0, aabb.z0);
		Vector2Int l = new Vector2Int(aabb.x0, aabb.z1);
		Vector2Int max = new Vector2Int(aabb.x1, aabb.z1);
		Vector2Int r = new Vector2Int(aabb.x1, aabb.z0);

		Quadtree<T> q_min = getQuadtreeFromWorldCoords( min.x, min.y );
		Quadtree<T> q_max = getQuadtreeFromWorldCoords( l.x, l.y );
		Quadtree<T> q_l = getQuadtreeFromWorldCoords( max.x, max.y );
		Quadtree<T> q_r = getQuadtreeFromWorldCoords( r.x, r.y );

		list_affectedQuadtrees.Clear();
		list_affectedQuadtrees.Add( q_min );
		if(!list_affectedQuadtrees.Contains(q_max))
		    list_affectedQuadtrees.Add( q_max );
		if(!list_affectedQuadtrees.Contains( q_l ))
		    list_affectedQuadtrees.Add( q_l );
		if(!list_affectedQuadtrees.Contains( q_r ))
		    list_affectedQuadtrees.Add( q_r );		

		return list_affectedQuadtrees;
	}

	HashSet<ulong> _hs_duplicateCheck = new HashSet<ulong>();
	
	Quadtree<T> getQuadtreeFromWorldCoords( int worldX, int worldZ  )
	{
		// The arithmetic shift floors toward negative infinity: x 5000 gives tile 2, starting at
		// 4096, and x -1 gives tile -1, covering -2048 to -1.
		int treeX = worldX >> 11;
		int treeZ = worldZ >> 11;

		ulong quadtreeId = calculateQuadtreeId( treeX, treeZ );
	
		Quadtree<T> quadtree;
		if( dict_quadtrees.TryGetValue(quadtreeId, out quadtree ) == false )
		{
			quadtree = new Quadtree<T>(treeX * 2048, treeZ * 2048, 2048, 2048 );
			dict_quadtrees.Add(quadtreeId, quadtree);
		}

		return quadtree;	
	}
	
	static ulong calculateQuadtreeId( int treeX, int treeZ )
	{
		// treeZ fills the high 32 bits and treeX the low 32 as unsigned bits, so negative tiles
		// get distinct ids: treeX -1 with treeZ 0 gives 0x00000000FFFFFFFF.
		return (0ul | (uint)treeZ) << 32 | (uint)treeX;
	}
}
