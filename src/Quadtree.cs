/*
 * Indexes objects by their boxes on the XZ plane over a square region, storing each object in
 * every leaf its box overlaps. A leaf holds up to ten pairs; the eleventh insert splits it into
 * four half-size children, pushes its pairs down and drops its own array, so only leaves hold
 * data. Point queries descend to one leaf and test boxes in full 3D. Box queries visit every
 * overlapping leaf, so one object can be returned more than once. Removal needs the same object
 * and box references used at insertion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

using static v3i;

public class Quadtree<T> where T : class
{	
	private int dataCount;
	/// <summary>
	/// Sized to the split threshold of ten; only cells that can't split grow past it, in steps of
	/// ten.
	/// </summary>
	private QtPair<T>[] dataArrayQtPairs = new QtPair<T>[10]; // use similar batch sizes for new arrays
	private AABB3D aabbInternal;
	private Quadtree<T> northWest;
	private Quadtree<T> northEast;
	private Quadtree<T> southWest;
	private Quadtree<T> southEast;

	/// <summary>
	/// The region is a box with zero height; only its XZ extent is used by the checks below.
	/// </summary>
	public Quadtree( int x, int y, int xWidth, int yWidth ) 
	{
		aabbInternal = new AABB3D( x, 0, y, xWidth, 0, yWidth, null ); 
	}

	public bool insert( T objectToInsert , AABB3D aabb )
	{
		if ( !aabbInternal.hasXZIntersection(aabb) )
		{
			return false;
		}

		// A subdivided node holds no data; each child gets the object and rejects it if the box
		// misses its quadrant.
		if ( northWest != null )
		{
			northWest.insert( objectToInsert, aabb );
			northEast.insert( objectToInsert, aabb );
			southWest.insert( objectToInsert, aabb );
			southEast.insert( objectToInsert, aabb );
			return true;
		}

		if ( dataCount >= 10 )
		{
			// stop QT from splitting further
			if (aabbInternal.wx == 1 || aabbInternal.wy == 1 )
			{
				// A cell whose wx or wy is 1 keeps taking objects past ten, growing its array from
				// 10 to 20, 30 and so on.
				if (dataCount >= dataArrayQtPairs.Length)
				{
					Array.Resize<QtPair<T>>(ref dataArrayQtPairs, dataArrayQtPairs.Length + 10);
				}
				dataArrayQtPairs[ dataCount ].data = objectToInsert;
				dataArrayQtPairs[ dataCount ].aabb = aabb;
				dataCount++;
				
				return true;
			}
			
			subdivide();
			northWest.insert( objectToInsert, aabb );
			northEast.insert( objectToInsert, aabb );
			southWest.insert( objectToInsert, aabb );
			southEast.insert( objectToInsert, aabb );
			return true;
		}

		dataArrayQtPairs[dataCount].data = objectToInsert;
		dataArrayQtPairs[dataCount].aabb = aabb;
		dataCount++;
		return true;
	}
	
	public bool removeObject( T objectToRemove , AABB3D aabb )
	{
		if ( !aabbInternal.hasXZIntersection(aabb) )
		{
			return false;
		}

		if ( northWest != null )
		{
			northWest.removeObject( objectToRemove , aabb ); // always outside one quadrant and inside the others.
			northEast.removeObject( objectToRemove , aabb );
			southWest.removeObject( objectToRemove , aabb );
			southEast.removeObject( objectToRemove , aabb );
		}
		else 
		{
			for (int i = 0; i < dataCount; ++i)
			{
				// A box that is equal to the stored one but is a different instance does not
				// match.
				if ( object.ReferenceEquals(dataArrayQtPairs[i].data, objectToRemove) && object.ReferenceEquals(dataArrayQtPairs[i].aabb, aabb) )
				{
					// replace current
					dataArrayQtPairs[i].data = dataArrayQtPairs[dataCount-1].data;
					// The last pair fills slot i, and --i re-tests that slot, so repeated copies
					// of the pair are all removed; order is not kept.
					dataArrayQtPairs[i].aabb = dataArrayQtPairs[dataCount-1].aabb;
					
					// remove the end
					dataArrayQtPairs[dataCount-1].data = null;
					dataArrayQtPairs[dataCount-1].aabb = null ;
					
					--dataCount;
					--i;
				}
			}
		}
		
		return true;
	}


	public void subdivide()
	{
		// Children are square with side wx/2, so a 2048 cell gives four 1024 cells; wx of 1 gives
		// size 0 and the cell stays a leaf.
		int size = aabbInternal.wx / 2;

		if ( size == 0 )
		{
			return;
		}
		
		northWest = new Quadtree<T>( aabbInternal.x0 , aabbInternal.z0 + size, size, size );
		northEast = new Quadtree<T>( aabbInternal.x0 + size, aabbInternal.z0 + size, size, size );
		southWest = new Quadtree<T>( aabbInternal.x0, aabbInternal.z0, size, size );
		southEast = new Quadtree<T>( aabbInternal.x0 + size, aabbInternal.z0, size, size );

		for (int i = 0; i < dataCount; ++i )
		{
			northWest.insert( dataArrayQtPairs[i].data , dataArrayQtPairs[i].aabb );
			northEast.insert( dataArrayQtPairs[i].data , dataArrayQtPairs[i].aabb );
			southWest.insert( dataArrayQtPairs[i].data , dataArrayQtPairs[i].aabb );
			southEast.insert( dataArrayQtPairs[i].data , dataArrayQtPairs[i].aabb );		
			
			dataArrayQtPairs[i].data = null;	
			dataArrayQtPairs[i].aabb = null ;
		}
		
		// Insert, removal and the queries test northWest rather than this array, so an interior
		// node never reads it again.
		dataArrayQtPairs = null;
		dataCount = 0;
	}

	public T queryPointXYZ( Vector3Int pos )
	{
		if (!containsXZPoint(pos.x,pos.z))
			Debug.LogWarning( "QT does not contain point: " + pos );

		// With overlapping boxes, the leaf returns the first stored box that contains the point.
		if ( northWest == null ) 
		{ 
			for (int i = 0; i < dataCount; ++i )
			{
				if ( dataArrayQtPairs[i].aabb.containsXYZPoint(pos) )
					return dataArrayQtPairs[i].data as T; 
			}
			return null;
		}
		
		// Children are tested in a fixed order, so a point on a shared edge goes to the first
		// child that accepts it.
		if ( northWest.containsXZPoint(pos.x,pos.z) )
		{
			return northWest.queryPointXYZ(pos);
		}
		if ( northEast.containsXZPoint(pos.x,pos.z) )
		{
			return northEast.queryPointXYZ(pos);
		}
		if ( southWest.containsXZPoint(pos.x,pos.z) )
		{
			return southWest.queryPointXYZ(pos);
		}
		if ( southEast.containsXZPoint(pos.x,pos.z) )
		{
			return southEast.queryPointXYZ(pos);
		}

		Debug.LogError("QT BROKEN (1)");
		return null; // SHOULD NEVER HAPPEN!
	}

	public T queryPointXYZ( v3i pos )
	{
		if (!containsXZPoint(pos.x,pos.z))
			Debug.LogWarning( "QT does not contain point: " + pos );

		if ( northWest == null ) 
		{ 
			for (int i = 0; i < dataCount; ++i )
			{
				if ( dataArrayQtPairs[i].aabb.containsXYZPoint(pos) )
					return dataArrayQtPairs[i].data as T; 
			}
			return null;
		}
		
		if ( northWest.containsXZPoint(pos.x,pos.z) )
		{
			return northWest.queryPointXYZ(pos);
		}
		if ( northEast.containsXZPoint(pos.x,pos.z) )
		{
			return northEast.queryPointXYZ(pos);
		}
		if ( southWest.containsXZPoint(pos.x,pos.z) )
		{
			return southWest.queryPointXYZ(pos);
		}
		if ( southEast.containsXZPoint(pos.x,pos.z) )
		{
			return southEast.queryPointXYZ(pos);
		}

		Debug.LogError("QT BROKEN (1)");
		return null; // SHOULD NEVER HAPPEN!
	}

	/// <summary>
	/// The list is appended to, not cleared; an object stored in several leaves is added once per
	/// leaf.
	/// </summary>
	public void queryAABB3D( AABB3D aabb, List<T> list_queryResult )
	{
		if ( !aabbInternal.hasXZIntersection(aabb) )
		{
			return;
		}
		
		if ( northWest == null )
		{
			for (int i = 0; i < dataCount; ++i)
			{
				if ( dataArrayQtPairs[i].aabb.hasXYZIntersection( aabb ))
					list_queryResult.Add( dataArrayQtPairs[i].data );
			}
			return;
		}

		northWest.queryAABB3D( aabb, list_queryResult );
		northEast.queryAABB3D( aabb, list_queryResult );
		southWest.queryAABB3D( aabb, list_queryResult );
		southEast.queryAABB3D( aabb, list_queryResult );
	}

	private bool containsXZPoint( int x, int y )
	{
		return  aabbInternal.containsXZPoint( x, y );
	}
}
