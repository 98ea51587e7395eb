/*
 * Shows a facility as a polygon with its name: Initialize puts the two name parts, joined by a
 * space, in the label and passes the facility's vertices, triangles, UVs and texture to the base
 * Initialize.
 */
using System;
using UnityEngine;
using TMPro;
using Data.Json;

namespace UserInterface.Facility
{
    /// <summary>Draws a facility's floor and its name.</summary>
    public class FacilityRenderer : Generic.PolygonRenderer
    {
        [SerializeField]
        private TextMeshProUGUI m_txtName;

        public bool detectCollisions;
        public bool interactable;
        public bool showFadedOverlay;

        /// <summary>
        /// These read and write the label's fontSize and the base class's color directly.
        /// </summary>
        public float nameFontSize
        {
            get { return m_txtName.fontSize; }
            set { m_txtName.fontSize = value; }
        }

        public Color backColor
        {
            get { return color; }
            set { color = value; }
        }

        public void Initialize(UserFacility facility, DateTime snapshotDate)
        {
            m_txtName.text = facility.nameA + " " + facility.nameB;
            Initialize(facility.GetVertices(), facility.GetTriangles(), facility.GetUVs(), facility.GetTexture());
        }
    }
}
