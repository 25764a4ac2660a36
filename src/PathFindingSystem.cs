/*
 * Keeps a queue of query ids and a map of pending queries. Before each lockstep tick it dequeues
 * ids, dropping those with no query, until it reaches one that has a query or the queue runs
 * empty.
 */
using RENMETIX;
using System.Collections.Generic;
using UnityEngine;

public class PathFindingSystem : SystemManager.System
{
   struct Query
   {
      public HashId pathFinderId;

   }

   Queue<int> queryQueue;
   Dictionary<int, Query> queries;

   [EventHandler]
   void Handle(OnLockstepPreTick evt)
   {
      bool foundValidQuery = false;
      int b = 0;
      while (queryQueue.Count > 0)
      {
         b = queryQueue.Dequeue();
         if (queries.ContainsKey(b))
         {
            foundValidQuery = true;
            break;
         }
      }

   }
}
