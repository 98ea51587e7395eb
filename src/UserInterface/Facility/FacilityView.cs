/*
 * Shows one facility as a selectable, draggable UI entity. Create instantiates the prefab and runs
 * Initialize, which sizes the rect to the facility bounds, sets up the renderer and lock outline,
 * and hands the rest to the EntityView base. Each frame, Update recolours the view from its toggle
 * and lock state. Opening details creates an efficiency dialog whose facility selections are
 * relayed through onSelectFacilityCB.
 */
using UnityEngine;

using Data;
using Data.Config;
using Data.Json;
using Data.User;

using UserInterface.Dialogs;

namespace UserInterface.Facility
{
    public class FacilityView : EntityView
    {
        [SerializeField]
        private FacilityRenderer m_FacilityRenderer;
        [SerializeField]
        private Generic.LineRendererUI m_LockOutline;

        public UserFacility userFacility { get; private set; }
        /// <summary>
        /// Kept so later snapshot-date changes reach the last dialog opened from this view; it
        /// stays null until a dialog has been opened.
        /// </summary>
        private FacilityEfficiencyDialog m_FacilityDialog;

        public event FacilityEfficiencyDialog.OnSelectFacilityCallback onSelectFacilityCB;

        #region Initialization

        public void Initialize(UserFacility userFacility, System.DateTime snapshotDate, ContactPointController contactPointController, Transform labelContainer)
        {
            this.userFacility = userFacility;
            name = userFacility.nameA + " " + userFacility.nameB;

            m_FacilityRenderer.Initialize(userFacility, snapshotDate);
            // The renderer is used only for drawing here, so its collisions, interaction and faded
            // overlay are switched off.
            m_FacilityRenderer.detectCollisions = false;
            m_FacilityRenderer.interactable = false;
            m_FacilityRenderer.showFadedOverlay = false;
            m_FacilityRenderer.nameFontSize = 22f;

            m_LockOutline.Initialize(userFacility.GetVertices(), 1f);
            m_LockOutline.enabled = false;

            // Rect width and height come straight from the facility bounds; for example, bounds of
            // 120 by 80 give a 120 by 80 rect.
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, userFacility.GetBounds().width);
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, userFacility.GetBounds().height);
            InitializeEntity(userFacility, snapshotDate, contactPointController, userFacility.nameA + " " + userFacility.nameB, labelContainer);

            Debug.Log(UserProfile.currentUser.userPrefs.labelTagSize);
            DisableLabelForHangar(userFacility);

            // Dragging, rotating and moving are all allowed only for users with facility write
            // access, and this is checked once at initialization.
            canRotate = canDrag = UserProfile.currentUser.HasWriteAccess(WritePermission.Facilities);
            canMove = canRotate;
        }

        protected override void OnChange_Date()
        {
            m_FacilityDialog?.SetSnapshotDate(snapshotDate);
        }

        #endregion

        #region Updating

        protected override void Update()
        {
            base.Update();
            
            RefreshColor();
        }

        public override void RefreshColor()
        {
            // Runs every frame from Update: a selected toggle shows cyan, otherwise the shared
            // facility backing colour, and the lock outline follows the entity's lock flag.
            if (GetComponent<UnityEngine.UI.Toggle>().isOn)
            {
                m_FacilityRenderer.backColor = UnityEngine.Color.cyan;
            }
            else
            {
                m_FacilityRenderer.backColor = AppConstants.facilityBackingColor;
            }

            m_LockOutline.enabled = userEntity.isLocked;
        }

        #endregion

        #region UserEntity Dialog

        protected override Dialog OpenDetailsDialog()
        {
            // Returning null means no dialog is opened, either because the build disables the
            // facility HUD or because the user lacks write access; in the latter case an info
            // message is shown.
            if (!BuildConfig.current.facilityHUDEnabled)
                return null;
            if (!UserProfile.currentUser.HasWriteAccess(WritePermission.Facilities))
            {
                InfoDialog.Create(AppConstants.infoPrefix + "You need write-access to open facility details.", "OK", null);
                return null;
            }
            
            m_FacilityDialog = FacilityEfficiencyDialog.Create(userFacility, false, snapshotDate, m_LabelContainer.parent);
            m_FacilityDialog.onSelectFacilityCB += OnSelectFacility;
            return m_FacilityDialog;
        }

        private void OnSelectFacility(UserFacility facility)
        {
            onSelectFacilityCB?.Invoke(facility);
        }

        #endregion
        
        public static FacilityView Create(UserFacility userFacility, System.DateTime snapshotDate, ContactPointController contactPointController, Transform parent = null, Transform labelContainer = null)
        {
            // Loads the prefab from Resources by path, so a prefab carrying a FacilityView
            // component must exist at Facility/FacilityView.
            GameObject obj = Instantiate(Resources.Load<GameObject>("Facility/FacilityView"));
            obj.transform.SetParent(parent);
            
            FacilityView view = obj.GetComponent<FacilityView>();
            view.Initialize(userFacility, snapshotDate, contactPointController, labelContainer);

            return view;
        }
    }
}
