/*
 * Turns a closed list of points into an outline mesh: each edge, the last one wrapping back to the
 * first point, becomes its own two-triangle rectangle, passed to the base Initialize with zero UVs
 * and no texture.
 */
using UnityEngine;

namespace UserInterface.Generic
{
    /// <summary>Draws a closed outline: one quad of the given thickness along each edge.</summary>
    public class LineRendererUI : PolygonRenderer
    {
        public void Initialize(Vector2[] points, float thickness)
        {
            var vertices = new Vector2[points.Length * 4];
            var triangles = new int[points.Length * 6];
            for (int i = 0; i < points.Length; i++)
            {
                Vector2 a = points[i], b = points[(i + 1) % points.Length];
                // Left-hand normal at half thickness: a=(0,0), b=(2,0), thickness 1 give side
                // (0,0.5).
                Vector2 side = new Vector2(a.y - b.y, b.x - a.x).normalized * (thickness / 2f);
                vertices[i * 4] = a + side;
                vertices[i * 4 + 1] = a - side;
                vertices[i * 4 + 2] = b - side;
                vertices[i * 4 + 3] = b + side;
                int[] quad = { 0, 1, 2, 2, 3, 0 };
                for (int k = 0; k < 6; k++)
                    triangles[i * 6 + k] = i * 4 + quad[k];
            }
            Initialize(vertices, triangles, new Vector2[vertices.Length], null);
        }
    }
}
