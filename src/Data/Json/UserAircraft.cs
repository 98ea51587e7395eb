using System.Collections.Generic;
using UnityEngine;

namespace Data.Json
{
    /// <summary>An aircraft of the user's; its outline is its model's.</summary>
    public class UserAircraft : UserEntity
    {
        public string tail;
        public string owner;
        public string notes;
        public float rate;
        public AircraftModel aircraftModel;

        public override Vector2[] GetVertices()
        {
            return aircraftModel.vertices.ToArray();
        }
    }

    public class AircraftMake
    {
        public string makeName;
    }

    /// <summary>
    /// A model's outline and gear, in the same units, the nose along the x axis.
    /// </summary>
    public class AircraftModel
    {
        public int id;
        public string modelName;
        public AircraftMake make;
        public bool hasLandingGear;
        public Vector2 noseGear;
        public Vector2 leftMainGear;
        public List<Vector2> vertices = new List<Vector2>();

        /// <summary>The nose gear measured from the outline's centre.</summary>
        public Vector2 noseGearPosition
        {
            get { return noseGear - UserEntity.Bounds(vertices.ToArray()).center; }
        }

        /// <summary>
        /// The turning pivot in the view's 0..1 rect for a nose wheel steered by angleInDegrees
        /// (-90..90): on the main gear's line, off the centre line by wheelbase / tan(angle), on
        /// the side the nose turns to.
        /// </summary>
        public Vector2 GetPivot(float angleInDegrees)
        {
            Rect bounds = UserEntity.Bounds(vertices.ToArray());
            float wheelbase = Mathf.Abs(noseGear.x - leftMainGear.x);
            float side = noseGear.x < leftMainGear.x ? -1f : 1f;
            float radius = wheelbase / Mathf.Tan(angleInDegrees * Mathf.Deg2Rad);
            return new Vector2((leftMainGear.x - bounds.x) / bounds.width, 0.5f + side * radius / bounds.height);
        }
    }
}
