using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Data.Json;
using UserInterface.Dialogs;

namespace UserInterface.Facility
{
    /// <summary>
    /// Base of the floor-plan views: the label, the outline, the pose of the viewed day, a double
    /// click for the details and a drag that moves the view and saves the pose.
    /// </summary>
    public abstract class EntityView : MonoBehaviour, IPointerClickHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        protected TextMeshProUGUI m_txtLabel;
        [SerializeField]
        protected Generic.PolygonRenderer m_EntityRenderer;

        protected Transform m_LabelContainer;
        protected float m_CollisionLineThickness = 1f;

        public bool canDrag = true;
        public bool canRotate = true;
        public bool canMove = true;

        public UserEntity userEntity { get; private set; }
        public DateTime snapshotDate { get; private set; }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public event Action<EntityView> onChangedEntityCB;

        /// <summary>
        /// Moves the label into the label container, sizes the rect from the entity's bounds,
        /// draws the outline and takes the pose of the snapshot on that date.
        /// </summary>
        protected void InitializeEntity(UserEntity entity, DateTime date, ContactPointController contactPointController, string label, Transform labelContainer)
        {
            userEntity = entity;
            snapshotDate = date;
            m_LabelContainer = labelContainer;
            m_txtLabel.text = label;
            m_txtLabel.transform.SetParent(labelContainer);

            rectTransform.sizeDelta = entity.GetBounds().size;
            m_EntityRenderer.Initialize(entity.GetVertices(), entity.GetTriangles(), entity.GetUVs(), entity.GetTexture());
            TakePose();
        }

        public void SetSnapshotDate(DateTime date)
        {
            snapshotDate = date;
            TakePose();
            OnChange_Date();
        }

        /// <summary>Shows or hides the view with its label, which lives in the label container.</summary>
        public void SetShown(bool shown)
        {
            gameObject.SetActive(shown);
            m_txtLabel.gameObject.SetActive(shown);
        }

        void TakePose()
        {
            UserEntitySnapshot snapshot = userEntity.GetSnapshot(snapshotDate);
            rectTransform.anchoredPosition = snapshot.position;
            rectTransform.localEulerAngles = new Vector3(0f, 0f, snapshot.rotation);
        }

        /// <summary>A hangar's renderer shows its name, so its label is hidden.</summary>
        protected void DisableLabelForHangar(UserFacility facility)
        {
            m_txtLabel.gameObject.SetActive(false);
        }

        protected virtual void Update()
        {
            m_txtLabel.transform.position = transform.position;
        }

        public virtual void RefreshColor()
        {
        }

        protected virtual void OnChange_Date()
        {
        }

        protected abstract Dialog OpenDetailsDialog();

        public void OnChangedEntity()
        {
            onChangedEntityCB?.Invoke(this);
        }

        public void OnPointerClick(PointerEventData evData)
        {
            if (evData.clickCount == 2)
                OpenDetailsDialog();
        }

        public void OnDrag(PointerEventData evData)
        {
            if (canDrag)
                transform.position += (Vector3)evData.delta;
        }

        public void OnEndDrag(PointerEventData evData)
        {
            if (!canDrag)
                return;
            userEntity.SetSnapshot(snapshotDate, userEntity.GetFacilityID(snapshotDate), rectTransform.anchoredPosition, rectTransform.localEulerAngles.z);
            OnChangedEntity();
        }
    }
}
