// Replacement for the SWS waypoint plug-in (PathManager, splineMove), which no registry serves. Written from what the
// game's scripts call: a PathManager's waypoints are its child transforms in order, and splineMove walks its object
// along them frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SWS
{
    /// <summary>A path: its waypoints are its child transforms, in order.</summary>
    public class PathManager : MonoBehaviour
    {
        public Vector3[] GetPathPoints() =>
            Enumerable.Range(0, transform.childCount).Select(i => transform.GetChild(i).position).ToArray();
    }

    /// <summary>Moves its object along pathContainer's waypoints at speed units a second while enabled.</summary>
    public class splineMove : MonoBehaviour
    {
        public PathManager pathContainer;
        /// <summary>Walk from where the object stands to the path's first point, instead of starting on it.</summary>
        public bool moveToPath;
        /// <summary>Follow the path from its end to its start.</summary>
        public bool reverse;
        public float speed = 2f;
        readonly Queue<Vector3> targets = new Queue<Vector3>();

        public void StartMove()
        {
            Vector3[] points = pathContainer.GetPathPoints();
            if (reverse) Array.Reverse(points);
            if (!moveToPath) transform.position = points[0];
            targets.Clear();
            foreach (Vector3 point in points) targets.Enqueue(point);
        }

        void Update()
        {
            if (targets.Count == 0) return;
            transform.position = Vector3.MoveTowards(transform.position, targets.Peek(), speed * Time.deltaTime);
            if (Vector3.Distance(transform.position, targets.Peek()) == 0) targets.Dequeue();
        }
    }
}
