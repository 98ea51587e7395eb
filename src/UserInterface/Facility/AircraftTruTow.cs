/*
 * Turns the Tru-Tow icon into a steering handle for its aircraft view. While the left mouse button
 * is dragging, each Update frame reads the last pointer position and maps it into the aircraft
 * view's local space. The aircraft then either slides along its nose–tail axis or turns about a
 * pivot that its model picks for the steering angle. After each step the pivot goes back to the
 * centre and a snapshot of the position and rotation is stored on the user entity. Ending the drag
 * stores one more snapshot and notifies the view. Initialize must run before any drag, because
 * every movement goes through m_AircraftView.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UserInterface.Facility
{
    public class AircraftTruTow : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        /// <summary>
        /// Multiplies both the distance of a straight move and the degrees of a turn on each frame,
        /// so it sets how fast the aircraft moves as well as how fast it turns.
        /// </summary>
        [SerializeField]
        private float m_RotationSpeed = 1f;

        [SerializeField]
        private Sprite m_ApproximateDataReticle;
        /// <summary>
        /// Set by Initialize, and every movement, pivot change and snapshot call goes through it.
        /// </summary>
        private AircraftView m_AircraftView;

        /// <summary>
        /// Updated only by OnDrag, but Update keeps steering toward it on every frame, so the
        /// aircraft goes on approaching a pointer that has stopped moving.
        /// </summary>
        private Vector2 m_CurrentMousePosition;
        private bool m_IsDragging;
        public bool redReticle = false;

        /// <summary>
        /// Initializes the Tru-Tow icon.
        /// </summary>
        /// <param name="aircraftView">A refernece to this aircraft's view.</param>
        public void Initialize(AircraftView aircraftView)
        {
            m_AircraftView = aircraftView;
            UpdateSize();
            RectTransform pr = this.GetComponent<RectTransform>();
            //if no landing gear use reticle for approximate data
            if (!aircraftView.userAircraft.aircraftModel.hasLandingGear)
                GetComponent<Image>().sprite = m_ApproximateDataReticle;
            // The sprite is checked after the landing-gear swap, so when the approximate-data
            // reticle is used, its name decides the flag.
            if (GetComponent<Image>().sprite.name.Contains("red"))
                redReticle = true;
            // The icon sits at the model's nose gear position within the aircraft view.
            pr.anchoredPosition = aircraftView.userAircraft.aircraftModel.noseGearPosition;
        }

        #region IBeginDragHandler Implementation
        public void OnBeginDrag(PointerEventData evData)
        {
            // Drags with other buttons are ignored, so they never start steering.
            if (evData.button != PointerEventData.InputButton.Left)
                return;

            m_IsDragging = true;
        }
        #endregion IBeginDragHandler Implementation

        #region IDragHandler Implementation
        public void OnDrag(PointerEventData evData)
        {
            if (evData.button != PointerEventData.InputButton.Left)
                return;

            m_CurrentMousePosition = evData.position;
        }
        #endregion IDragHandler Implementation

        protected void Update()
        {
            // Runs every frame, even when not dragging, so the icon keeps its on-screen size when
            // the parent's scale changes.
            UpdateSize();

            if (!m_IsDragging)
                return;

            // Move the Tru-Tow icon towards the mouse's direction overtime. 
            MovePlaneToDestination(m_CurrentMousePosition);
        }

        /// <summary>
        /// Moves and rotates teh Tru Tow Icon towards a target position in screenspace.
        /// </summary>
        /// <param name="targetScreenPosition">The direction towards which icon will move/rotate.</param>
        private void MovePlaneToDestination(Vector2 targetScreenPosition)
        {
            Vector2 localPoint;
            Vector2 mouseOffset;

            // First convert target point to local coordinates of aircraft
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_AircraftView.rectTransform, targetScreenPosition, null, out localPoint);

            // The vector from the icon to the pointer, both in local coordinates, gives the
            // direction to steer.
            mouseOffset = localPoint - (Vector2)GetComponent<RectTransform>().localPosition;

            // The 2-unit dead zone stops the aircraft from jittering once the pointer is on the
            // icon.
            if (mouseOffset.magnitude < 2f)
                return;

            // Update plane to point towards mouse
            UpdatePlaneMovement(mouseOffset);

            // The anchoredPosition depends on the pivot, so the pivot is restored to the centre
            // first; this way the snapshot always records a centre-based position.
            SetPivot(new Vector2(0.5f, 0.5f));

            // A snapshot is written on every frame in which the aircraft moves, not only when the
            // drag ends.
            m_AircraftView.userEntity.SetSnapshot(m_AircraftView.snapshotDate,
                                            m_AircraftView.userEntity.GetFacilityID(m_AircraftView.snapshotDate),
                                            m_AircraftView.rectTransform.anchoredPosition,
                                            m_AircraftView.rectTransform.localEulerAngles.z);
        }

        /// <summary>
        /// Returns false after a straight move and true after a turn. For example, with the nose to
        /// the right and direction (0,1), the angle is 90, so the aircraft turns with a positive
        /// sign about GetPivot(90).
        /// </summary>
        private bool UpdatePlaneMovement(Vector2 direction)
        {
            bool noseside = false;

            //determine if towing aircraft nosegear is to the left or right of the main landing gear
            if (m_AircraftView.userAircraft.aircraftModel.noseGear.x < m_AircraftView.userAircraft.aircraftModel.leftMainGear.x) noseside = true;
            float angleInDegrees;
            if (!noseside)
                angleInDegrees = Vector2.SignedAngle(Vector2.right, direction);
            else
                angleInDegrees = Vector2.SignedAngle(Vector2.left, direction);

            // Within a degree of straight ahead or straight behind the aircraft translates. Any
            // other angle rotates it.
            if (Mathf.Abs(angleInDegrees) < 1f || Mathf.Abs(angleInDegrees) > 179f)
            {
                // Move plane forwards or backyards
                m_AircraftView.rectTransform.Translate(direction.normalized * m_RotationSpeed);

                return false;
            }

            bool desiredWheelDirection = false;

            // Targets behind the aircraft are folded into -90..90 and the turn is reversed because
            // the aircraft is pushed backward. For example, -135 becomes 45.
            if (angleInDegrees < -90f)
            {
                desiredWheelDirection = true;
                angleInDegrees += 180f;
            }

            else if (angleInDegrees > 90f)
            {
                desiredWheelDirection = true;
                angleInDegrees -= 180f;
            }

            Vector2 newPivot = m_AircraftView.userAircraft.aircraftModel.GetPivot(angleInDegrees);

            SetPivot(newPivot);

            // The distance is the pivot's vertical offset from the centre line, in pivot units. A
            // pivot at y=1.5 gives 1.0, so the aircraft turns 1 degree times the speed. A pivot at
            // y=0.7 gives 0.2, which is clamped to 0.5, so it turns 2 degrees.
            float distanceToPivot = Vector2.Distance(newPivot, new Vector2(newPivot.x, 0.5f));

            if (distanceToPivot < 0.5f)//minimum rotation multiplier 
                distanceToPivot = 0.5f;

            float rotationAmount = Mathf.Sign(angleInDegrees) * (1f / distanceToPivot);

            if (desiredWheelDirection)
                rotationAmount *= -1f;

            rotationAmount *= m_RotationSpeed;

            // The Z rotation turns about the pivot just set, because SetPivot has already moved
            // localPosition to keep the rect in place.
            m_AircraftView.rectTransform.Rotate(0f, 0f, rotationAmount);
            return true;
        }

        /// <summary>
        /// Updates the rendering size of the Tru Tow Icon.
        /// </summary>
        private void UpdateSize()
        {
            Vector3 scale = transform.parent.lossyScale;
            // Counter-scales the icon against the parent's world scale, so a parent at scale 2
            // gives the icon a local scale of 0.5.
            transform.localScale = new Vector3(1f / scale.x, 1f / scale.y, 1f / scale.z);
        }

        #region IEndDragHandler
        public void OnEndDrag(PointerEventData evData)
        {
            if (evData.button != PointerEventData.InputButton.Left)
                return;

            // The pivot is reset and the snapshot stored before OnChangedEntity, so listeners see
            // the final centre-pivot position.
            m_IsDragging = false;
            // Set pivot back to center
            SetPivot(new Vector2(0.5f, 0.5f));

            m_AircraftView.userEntity.SetSnapshot(m_AircraftView.snapshotDate,
                                            m_AircraftView.userEntity.GetFacilityID(m_AircraftView.snapshotDate),
                                            m_AircraftView.rectTransform.anchoredPosition,
                                            m_AircraftView.rectTransform.localEulerAngles.z);

            m_AircraftView.OnChangedEntity();
        }
        #endregion IEndDragHandler

        private void SetPivot(Vector2 pivot)
        {
            // Changes the pivot without moving the rect on screen. The pivot delta is turned into
            // parent space by scaling it by the size and scale, rotating it, and then subtracting
            // it from localPosition. For example, a 100x40 rect going from (0.5,0.5) to (0.5,1)
            // gives (0,-20), so the rect moves 20 up and the new pivot lands on its top edge.
            Vector3 deltaPosition = m_AircraftView.rectTransform.pivot - pivot;
            deltaPosition.Scale(m_AircraftView.rectTransform.rect.size);
            deltaPosition.Scale(m_AircraftView.rectTransform.localScale);
            deltaPosition = m_AircraftView.rectTransform.localRotation * deltaPosition;

            m_AircraftView.rectTransform.pivot = pivot;
            m_AircraftView.rectTransform.localPosition -= deltaPosition;
        }
    }
}
