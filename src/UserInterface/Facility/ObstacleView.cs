/*
 * Shows one obstacle as a selectable UI entity. Create instantiates the prefab and calls
 * Initialize, which sizes the rect to the obstacle bounds at the snapshot date, builds a lock fill
 * polygon and an optional outline, and aligns both with the base entity renderer. Each frame,
 * RefreshColor derives colours from the user's status categories, the selection toggle and the
 * lock flag. The details dialog relays facility selections through onSelectFacilityCB.
 */
using UnityEngine;
using UnityEngine.UI;

using Data;
using Data.Config;
using Data.Json;
using Data.User;

using UserInterface.Dialogs;

namespace UserInterface.Facility
{
    public class ObstacleView : EntityView
    {
        [SerializeField]
        private Generic.LineRendererUI m_Outline;
        [SerializeField]
        private Generic.PolygonRenderer m_LockFill;

        public UserObstacle userObstacle { get; private set; }

        public event ObstacleDetailsDialog.OnSelectFacilityCallback onSelectFacilityCB;

        #region Initialization

        public void Initialize(UserObstacle userObstacle, System.DateTime snapshotDate, ContactPointController contactPointController, Transform labelContainer)
        {
            this.userObstacle = userObstacle;
            name = userObstacle.description;
            
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, userObstacle.GetBounds(snapshotDate, 0f).width);
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, userObstacle.GetBounds(snapshotDate, 0f).height);
            InitializeEntity(userObstacle, snapshotDate, contactPointController, userObstacle.description, labelContainer);

            // The renderer is shifted by the negated obstacle centre, and the lock fill and
            // outline copy the resulting offset at the end of Initialize.
            m_EntityRenderer.customOffset = -userObstacle.GetCenterPoint();

            Vector2 boundsSize = userObstacle.GetBounds(snapshotDate, 0f).size;

            // The fill vertex scale is 5% of the shorter bounds side; for example, bounds of 40 by
            // 100 give 40 * 0.05 = 2.
            float scale = 1f;
            if (boundsSize.x < boundsSize.y)
                scale = boundsSize.x * 0.05f;
            else
                scale = boundsSize.y * 0.05f;

            // The obstacle's status indexes the current user's status categories, and that
            // category's background colour is the initial lock fill colour.
            StatusCategory category = UserProfile.currentUser.userPrefs.statusCategories[userObstacle.status];

            m_LockFill.Initialize(userObstacle.GetVertices(scale), userObstacle.GetTriangles(), userObstacle.GetUVs(), userObstacle.GetTexture());
            m_LockFill.color = category.backgroundColor;
            m_LockFill.enabled = userEntity.isLocked;

            // Only obstacles whose type id is 8 get an outline built from their vertices; for all
            // others the outline component is disabled.
            if (userObstacle.obstacleType.id == 8)
            {
                m_Outline.Initialize(userObstacle.GetVertices(), 1f);
            }
            else
            {
                m_Outline.enabled = false;
            }

            m_LockFill.customOffset = this.m_EntityRenderer.offset;
            m_Outline.customOffset = this.m_EntityRenderer.offset;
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
            // When no user is logged in, colours are left as they were, since the status
            // categories come from the user's preferences.
            if (!UserProfile.currentUser.isLoggedIn)
                return;

            StatusCategory category = UserProfile.currentUser.userPrefs.statusCategories[userEntity.status];

            Color backColor;
            if (GetComponent<UnityEngine.UI.Toggle>().isOn)
                backColor = Color.cyan;
            else
                backColor = category.backgroundColor;

            // Locked obstacles draw the body in the locked colour and show the selection or status
            // colour in the fill instead; unlocked ones draw the body in that colour and hide the
            // fill.
            if (userEntity.isLocked)
            {
                m_EntityRenderer.color = AppConstants.lockedColor;
                m_LockFill.color = backColor;
            }
            else
            {
                m_EntityRenderer.color = backColor;
            }

            m_LockFill.enabled = userEntity.isLocked;
        }

        #endregion

        #region UserEntity Dialog

        protected override Dialog OpenDetailsDialog()
        {
            if (!BuildConfig.current.obstacleHUDEnabled)
                return null;
            if (!UserProfile.currentUser.HasWriteAccess(WritePermission.Obstacles))
            {
                InfoDialog.Create(AppConstants.infoPrefix + "You need write-access to open obstacle details.", "OK", null);
                return null;
            }

            // The dialog is given the facility the obstacle sits in at the current snapshot date.
            ObstacleDetailsDialog dialog = ObstacleDetailsDialog.Create(userObstacle, userObstacle.GetFacilityID(snapshotDate), m_LabelContainer.parent);
            dialog.onSelectFacilityCB += OnSelectFacility;
            return dialog;

        }

        private void OnSelectFacility(UserFacility facility)
        {
            if (onSelectFacilityCB != null)
                onSelectFacilityCB(facility);
        }

        #endregion

        #region Public Methods

        public static ObstacleView Create(UserObstacle userObstacle, System.DateTime snapshotDate, ContactPointController contactPointController, Transform parent = null, Transform labelContainer = null)
        {
            GameObject obj = Instantiate(Resources.Load<GameObject>("Facility/ObstacleView"));
            obj.transform.SetParent(parent);
            
            ObstacleView view = obj.GetComponent<ObstacleView>();
            view.Initialize(userObstacle, snapshotDate, contactPointController, labelContainer);

            return view;
        }

        #endregion
    }
}
