using Microsoft.Xna.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SpeciesALRE.World.Artificial
{
    /// <summary>
    /// Holds a rover's pending tasks in visiting order, including detour waypoints that route
    /// around fences.
    /// </summary>
    public class RoverTaskQueue
    {

        Queue<RoverTask> taskQueue = new Queue<RoverTask>();

        /// <summary>
        /// A target (or a start) walled in by fences has no way round, and the search for one
        /// would detour for ever; it gives up after this many calls.
        /// </summary>
        const int MaximumRoutingCalls = 100;
        int routingCalls;

        /// <summary>
        /// Drops the head task without running its action. Dequeue throws InvalidOperationException
        /// on an empty queue.
        /// </summary>
        internal void CancelCurrentTask()
        {
            taskQueue.Dequeue();
        }

        public void ActionCurrentTask()
        {
            RoverTask task = taskQueue.Dequeue();
            task.Action(task.Target);
        }

        /// <summary>
        /// Detour waypoints are enqueued before the task, so the rover reaches them first.
        /// </summary>
        public void AddTask(RoverTask task, FenceList fenceList, Vector3 startPosition)
        {
            int queued = taskQueue.Count;
            routingCalls = 0;
            if(fenceList != null)
                CreateFenceWaypoints(startPosition, task.Target._position, fenceList, true);
            // With no way round, the detours found so far are dropped: the rover heads straight
            // for the target.
            if (routingCalls > MaximumRoutingCalls)
                taskQueue = new Queue<RoverTask>(taskQueue.Take(queued));
            taskQueue.Enqueue(task);

        }

        /// <summary>
        /// Returns true only when a detour waypoint was enqueued. A detour is committed only if the
        /// leg from the detour point to the end crosses no fence; that leg is only tested, so a
        /// detour left aside enqueues nothing. The leg to the detour point is routed by the inner
        /// call first, keeping queue order start to end. Also true once the search has given up
        /// (MaximumRoutingCalls).
        /// </summary>
        public bool CreateFenceWaypoints(Vector3 startPosition, Vector3 endPosition, FenceList fenceList, bool spinLeft)
        {
            // Once the search has given up, every leg counts as routed; AddTask then drops the
            // detours found.
            if (++routingCalls > MaximumRoutingCalls)
                return true;
            bool useFence = false;
            foreach (Fence fence in fenceList.Fences)
            {
                if (fence.IsBetween(startPosition, endPosition))
                {
                    Vector3 fenceBegin = fence._position;
                    Vector3 fenceEnd = fence._position + fence.direction;

                    var dir = new Vector2(fence.direction.X, fence.direction.Z);
                    var delta = new Vector2(endPosition.X - startPosition.X, endPosition.Z - startPosition.Z);
                    // Rotates the path 90 degrees in the XZ plane. The sign of its dot with the
                    // fence direction picks which fence end lies on the turning side; the waypoint
                    // sits 500 units past that end.
                    Vector2 result = new Vector2(-delta.Y, delta.X);

                    Vector3 middleOne, middleTwo;
                    if (Vector2.Dot(result, dir) > 0)
                    {
                        middleOne = fenceBegin - Vector3.Normalize(fence.direction) * 500;
                        middleTwo = fenceEnd + Vector3.Normalize(fence.direction) * 500;
                    }
                    else
                    {
                        middleOne = fenceEnd + Vector3.Normalize(fence.direction) * 500;
                        middleTwo = fenceBegin - Vector3.Normalize(fence.direction) * 500;
                    }

                    Waypoint middle = new Waypoint();

                    if (spinLeft)
                        middle._position = middleOne;
                    else
                        middle._position = middleTwo;
                    if (!fenceList.FenceBetween(middle._position, endPosition))
                    {
                        CreateFenceWaypoints(startPosition, middle._position, fenceList, spinLeft);
                        // The waypoint's action does nothing and it never reports invalid, so it
                        // leaves the queue only when reached.
                        taskQueue.Enqueue(new RoverTask(middle, (Entity ent) => { }, (Entity ent) => { return false; }));
                        useFence = true;
                        break;
                    }

                }
            }

            return useFence;
        }

        public int Count
        {
            get
            {
                return taskQueue.Count;
            }
        }

        public RoverTask Peek()
        {
            return taskQueue.Peek();
        }

        /// <summary>
        /// Returns false when the head task was removed this call, and true while still travelling.
        /// The queue must not be empty, because Peek throws.
        /// </summary>
        internal bool Update(Vector3 roverPosition, float interactionRange)
        {
            RoverTask task = taskQueue.Peek();
            if (task.isInvalid(task.Target))
            {
                CancelCurrentTask();
                return false;
            }

            // interactionRange is compared with a squared distance, so a value of 100 triggers
            // within 10 units.
            float distance = Vector3.DistanceSquared(task.Target._position, roverPosition);
            if (distance < interactionRange)
            {
                ActionCurrentTask();
                return false;
            }

            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return taskQueue.GetEnumerator();
        }
    }
}
