/*
 * Draws a polygon on a UI canvas from its own vertices, triangle indices, UVs and texture; by
 * default this is a unit square. Each mesh rebuild copies the vertices and can scale them evenly,
 * so the longer side of their bounds equals the rect's shorter side. The rebuild can also centre
 * the bounds inside the rect, and then shifts the vertices by the pivot and the custom offset.
 * SetBounds can supply the bounds used for that scaling and centring in place of the vertices' own
 * bounds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.Generic
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class PolygonRenderer : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        [SerializeField]
        private bool m_FitToRect;

        [SerializeField]
        private bool m_CenterInRect;

        [SerializeField]
        private Vector2 m_CustomOffset;

        public bool fitToRect
        {
            get { return m_FitToRect; }
            // Does not mark the graphic dirty, so a change shows on the next mesh rebuild.
            set { m_FitToRect = value; }
        }

        public Vector2 customOffset
        {
            get { return m_CustomOffset; }
            set
            {
                m_CustomOffset = value;
                SetAllDirty();
            }
        }

        /// <summary>
        /// The total shift applied on the last rebuild: the caller's offset plus the centring
        /// offset worked out in OnPopulateMesh.
        /// </summary>
        public Vector2 offset { get { return m_CustomOffset + m_InternalOffset; } }

        /// <summary>
        /// The arrays must line up: UVs are read by vertex index, and triangles are read three
        /// indices at a time.
        /// </summary>
        public void Initialize(Vector2[] vertices, int[] triangles, Vector2[] uvs, Texture texture)
        {
            m_Vertices = vertices;
            m_Triangles = triangles;
            m_UVs = uvs;
            m_Texture = texture;
            SetAllDirty();
            UpdateGeometry();
        }

        public void SetTexture(Texture texture)
        {
            m_Texture = texture;
        }

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null) return m_Texture;
                // With no texture, a white texture lets the vertex colour alone show.
                return Texture2D.whiteTexture; // Use default white
            }
        }

        protected virtual Vector2[] GetVertexMesh()
        {
            // Works on a copy, so scaling never changes the stored vertices.
            Vector2[] vertices = new Vector2[m_Vertices.Length];
            Array.Copy(m_Vertices, vertices, m_Vertices.Length);
            if (m_FitToRect) ScaleVerticesToFitRect(vertices);
            return vertices;
        }

        protected void ScaleVerticesToFitRect(Vector2[] vertices)
        {
            Rect rect;
            if (m_CustomBounds.HasValue)
                rect = m_CustomBounds.Value;
            else
                rect = GetBounds(vertices);

            //Calc the new scale based on the rect. Only the bigger length of the rect is used.
            float scale = 1f;
            // For example, bounds of 200x100 in a 50x80 rect give scale 200 and size 50, so vertex
            // (200,100) becomes (50,25). Scaling is about the origin, not the bounds' minimum.
            if (rect.width > rect.height)
                scale = rect.width;
            else
                scale = rect.height;

            // Get the smalles length of the maskable graphic rect.
            float size = this.rectTransform.rect.height;
            if (this.rectTransform.rect.width < this.rectTransform.rect.height)
                size = this.rectTransform.rect.width;
            
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = vertices[i] / scale;
                vertices[i].x = vertices[i].x * size;
                vertices[i].y = vertices[i].y * size;
            }
        }

        /// <summary>
        /// Scales the custom bounds the same way the vertices were scaled, so centring then uses
        /// bounds that match the scaled mesh.
        /// </summary>
        private Rect ScaleRectToFitRect(Rect rect)
        {
            float scale = 1f;
            if (rect.width > rect.height)
                scale = rect.width;
            else
                scale = rect.height;
            
            float size = this.rectTransform.rect.height;
            if (this.rectTransform.rect.width < this.rectTransform.rect.height)
                size = this.rectTransform.rect.width;
            rect.min = new Vector2(rect.min.x / scale * size, rect.min.y / scale * size);
            rect.max = new Vector2(rect.max.x / scale * size, rect.max.y / scale * size);
            return rect;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            Vector2[] vertices = GetVertexMesh();

            if (m_FitToRect || m_CenterInRect)
            {
                Rect rect;
                if (m_FitToRect && m_CustomBounds.HasValue)
                    rect = ScaleRectToFitRect(m_CustomBounds.Value);
                else
                    rect = GetBounds(vertices);
                // Moves the bounds' minimum to the corner that centres them. For example, a
                // 100x100 rect with bounds min (10,10) and size (50,25) gives (25,37.5)-(10,10) =
                // (15,27.5). When neither flag is set, this offset keeps its last value.
                m_InternalOffset = (rectTransform.rect.size - rect.size) / 2f - rect.min;
                for (int i = 0; i < vertices.Length; i++) vertices[i] += m_InternalOffset;
            }

            // Translate the vertices depending on the pivot.
            for (int i = 0; i < vertices.Length; i++)
            {
                // Vertices so far use the rect's bottom-left as the origin, but the mesh is
                // relative to the pivot. A centre pivot on 100x100 subtracts (50,50).
                vertices[i].x -= this.rectTransform.pivot.x * this.rectTransform.rect.width;
                vertices[i].y -= this.rectTransform.pivot.y * this.rectTransform.rect.height;
                vertices[i] += m_CustomOffset;
            }

            vh.Clear();
            UIVertex vert = UIVertex.simpleVert;
            for (int i = 0; i < vertices.Length; i++)
            {
                vert.position = vertices[i];
                vert.uv0 = m_UVs[i];
                vert.color = color;
                vh.AddVert(vert);
            }

            for (int i = 0; i < m_Triangles.Length; i += 3)
            {
                vh.AddTriangle(m_Triangles[i], m_Triangles[i + 1], m_Triangles[i + 2]);
            }
        }

        /// <summary>
        /// The default is a 1x1 square of two triangles, which stays one unit in size unless
        /// fitToRect is set.
        /// </summary>
        Vector2[] m_Vertices = new Vector2[]
        {
            new Vector2(0f, 0f),
            new Vector2(0f, 1f),
            new Vector2(1f, 1f),
            new Vector2(1f, 0f)
        };

        int[] m_Triangles = new int[]
        {
            0, 1, 2,
            2, 3, 0
        };

        Vector2[] m_UVs = new Vector2[]
        {
            new Vector2(0f, 0f),
            new Vector2(0f, 1f),
            new Vector2(1f, 1f),
            new Vector2(1f, 0f)
        };

        /// <summary>
        /// When null, bounds come from the vertices themselves.
        /// </summary>
        private Rect? m_CustomBounds;

        private Vector2 m_InternalOffset;

        public void SetBounds(Rect? bounds)
        {
            m_CustomBounds = bounds;
        }

        private Rect GetBounds(Vector2[] vertices)
        {
            // An empty vertex array gives a zero rect instead of reading vertices[0].
            if (vertices.Length == 0)
                return Rect.zero;

            Vector2 min = vertices[0];
            Vector2 max = vertices[0];

            for (int i = 0; i < vertices.Length; i++)
            {
                if (vertices[i].x < min.x) min.x = vertices[i].x;
                if (vertices[i].y < min.y) min.y = vertices[i].y;
                if (vertices[i].x > max.x) max.x = vertices[i].x;
                if (vertices[i].y > max.y) max.y = vertices[i].y;
            }

            return new Rect()
            {
                min = min,
                max = max
            };
        }
    }
}
