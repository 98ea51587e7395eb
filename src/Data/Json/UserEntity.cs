using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Data.Json
{
    /// <summary>
    /// Something on the floor plan: its outline, in its own units, and its pose on each date.
    /// Snapshots are kept in date order.
    /// </summary>
    public class UserEntity
    {
        public uint id;
        public int status;
        public bool isLocked;
        public List<Vector2> vertices = new List<Vector2>();
        public List<UserEntitySnapshot> Snapshots = new List<UserEntitySnapshot>();

        /// <summary>
        /// The latest snapshot dated on or before that day; before the first, an empty one in
        /// facility 0.
        /// </summary>
        public UserEntitySnapshot GetSnapshot(DateTime date)
        {
            return Snapshots.LastOrDefault(s => s.date.Date <= date.Date) ?? new UserEntitySnapshot { date = date.Date };
        }

        public uint GetFacilityID(DateTime date)
        {
            return GetSnapshot(date).facilityID;
        }

        /// <summary>
        /// Updates that day's snapshot, or inserts a new one without times in date order.
        /// </summary>
        public void SetSnapshot(DateTime date, uint facilityID, Vector2 position, float rotation)
        {
            UserEntitySnapshot snapshot = Snapshots.Find(s => s.date.Date == date.Date);
            if (snapshot == null)
            {
                snapshot = new UserEntitySnapshot { date = date.Date };
                Snapshots.Insert(Snapshots.Count(s => s.date < snapshot.date), snapshot);
            }
            snapshot.facilityID = facilityID;
            snapshot.position = position;
            snapshot.rotation = rotation;
        }

        public virtual Vector2[] GetVertices()
        {
            return vertices.ToArray();
        }

        public Rect GetBounds()
        {
            return Bounds(GetVertices());
        }

        public static Rect Bounds(Vector2[] points)
        {
            float xMin = points.Min(p => p.x), yMin = points.Min(p => p.y);
            return new Rect(xMin, yMin, points.Max(p => p.x) - xMin, points.Max(p => p.y) - yMin);
        }

        /// <summary>Each vertex's place in the bounds, from 0 to 1.</summary>
        public Vector2[] GetUVs()
        {
            Rect bounds = GetBounds();
            return GetVertices().Select(v => new Vector2((v.x - bounds.x) / bounds.width, (v.y - bounds.y) / bounds.height)).ToArray();
        }

        /// <summary>Entities carry no texture; the renderer then uses plain white.</summary>
        public Texture GetTexture()
        {
            return null;
        }

        /// <summary>The outline's area, whichever way it winds.</summary>
        public float GetArea()
        {
            Vector2[] v = GetVertices();
            float twice = 0f;
            for (int i = 0; i < v.Length; i++)
                twice += v[i].x * v[(i + 1) % v.Length].y - v[(i + 1) % v.Length].x * v[i].y;
            return Mathf.Abs(twice) / 2f;
        }

        /// <summary>
        /// The outline cut into triangles by ear clipping, so concave outlines fill only their
        /// inside.
        /// </summary>
        public int[] GetTriangles()
        {
            Vector2[] v = GetVertices();
            List<int> ring = Enumerable.Range(0, v.Length).ToList();
            if (Enumerable.Range(0, v.Length).Sum(i => Cross(Vector2.zero, v[i], v[(i + 1) % v.Length])) < 0f)
                ring.Reverse();

            var triangles = new List<int>();
            while (ring.Count >= 3)
            {
                int ear = Enumerable.Range(0, ring.Count).FirstOrDefault(k => IsEar(v, ring, k), -1);
                if (ear < 0)
                    break;
                triangles.AddRange(new[] { ring[(ear + ring.Count - 1) % ring.Count], ring[ear], ring[(ear + 1) % ring.Count] });
                ring.RemoveAt(ear);
            }
            return triangles.ToArray();
        }

        static bool IsEar(Vector2[] v, List<int> ring, int k)
        {
            Vector2 a = v[ring[(k + ring.Count - 1) % ring.Count]], b = v[ring[k]], c = v[ring[(k + 1) % ring.Count]];
            if (Cross(a, b, c) <= 0f)
                return false;
            return !ring.Select(i => v[i]).Any(p => !p.Equals(a) && !p.Equals(b) && !p.Equals(c) &&
                Cross(a, b, p) >= 0f && Cross(b, c, p) >= 0f && Cross(c, a, p) >= 0f);
        }

        static float Cross(Vector2 a, Vector2 b, Vector2 c)
        {
            return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        }
    }

    /// <summary>Where an entity stands from its date on; times in and out where it arrives or leaves.</summary>
    public class UserEntitySnapshot
    {
        public DateTime date;
        public uint facilityID;
        public Vector2 position;
        public float rotation;
        public DateTime? TimeIn;
        public DateTime? TimeOut;
    }

    public class UserFacility : UserEntity
    {
        public string nameA;
        public string nameB;
    }

    public class UserObstacle : UserEntity
    {
        public string description;
        public ObstacleType obstacleType;

        /// <summary>The outline does not change by date; padding widens every side.</summary>
        public Rect GetBounds(DateTime date, float padding)
        {
            Rect bounds = GetBounds();
            return new Rect(bounds.x - padding, bounds.y - padding, bounds.width + 2f * padding, bounds.height + 2f * padding);
        }

        public Vector2 GetCenterPoint()
        {
            return GetBounds().center;
        }

        /// <summary>The outline with each vertex moved inset units towards the centre.</summary>
        public Vector2[] GetVertices(float inset)
        {
            Vector2 center = GetCenterPoint();
            return GetVertices().Select(v => v + (center - v).normalized * inset).ToArray();
        }
    }

    public class ObstacleType
    {
        public int id;
        public string name;
    }

    public class StatusCategory
    {
        public string name;
        public Color backgroundColor;
    }
}
