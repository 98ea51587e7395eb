/*
 * Shows one user aircraft on the facility view, building on EntityView. Create loads the prefab,
 * parents it and calls Initialize. Initialize stores the aircraft, runs the shared entity setup,
 * builds the label text and sets up the hidden Tru-Tow handle. The label lines come from
 * RetrieveLabelString, which uses three tagline indexes from the current user's preferences. The
 * first line is underlined when the aircraft has notes, and all lines are rebuilt when the details
 * dialog closes. SetTruTow shows or hides the handle and turns off dragging of the view while the
 * handle is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Data;
using Data.User;
using Data.Json;
using Data.Config;
using UserInterface.Dialogs;

namespace UserInterface.Facility
{
    public class AircraftView : EntityView
    {

        [SerializeField]
        private AircraftTruTow m_TruTow;

        [SerializeField]
        private TextMeshProUGUI m_txtMakeModel;

        /// <summary>
        /// These numbers are the indexes held in the user's labelTagline preferences, which
        /// RetrieveLabelString casts straight to this enum. Renumbering them changes which field a
        /// saved preference shows.
        /// </summary>
        public enum LabelData
        {
            Tail_Number = 0,
            Manufacturer = 1,
            Model = 2,
            Date_In = 3,
            Date_Out = 4,
            Time_In = 5,
            Time_Out = 6,
            Date_Expired = 7,
            Owner = 8,
            Rate = 9,
            Reserved_1 = 10,
            Reserved_2 = 11,
            Reserved_3 = 12
        }

        public enum LabelSize
        {
            Small,
            Medium,
            Large
        }

        public UserAircraft userAircraft { get; private set; }

        public bool activeTruTow { get; private set; }
        /// <summary>
        /// This class only sets it to true, taken from the Tru-Tow icon when SetTruTow runs.
        /// </summary>
        public bool redReticle { get; private set; }
        #region API Methods
        public void Initialize(UserAircraft userAircraft, DateTime snapshotDate, ContactPointController contactPointController, Transform labelContainer)
        {
            this.userAircraft = userAircraft;
            this.name = userAircraft.tail;
            m_CollisionLineThickness = 3f;

            // The order matters: the entity setup comes first, and SetTruTow reads redReticle,
            // which m_TruTow.Initialize has just set.
            InitializeEntity(userAircraft, snapshotDate, contactPointController, userAircraft.tail, labelContainer);
            RefreshLabel();

            m_TruTow.Initialize(this);
            SetTruTow(false);
        }

        /// <summary>
        /// Any exception is swallowed, and the method returns whatever was assigned before it. An
        /// index with no case returns an empty string, and an index outside the enum also falls
        /// through every case.
        /// </summary>
        public static string RetrieveLabelString(int prefindex, UserAircraft aircraft)
        {
            string retrieved = "";
            LabelData selectLabel = (LabelData)prefindex;
            try
            {
                switch (selectLabel)
                {
                    case LabelData.Date_Expired:
                        retrieved = "NOT_IMPLEMENTED";
                        break;
                    case LabelData.Date_In:
                        // This is assigned before the TimeIn lookup, so if reading the earlier
                        // snapshot throws, the label still shows the snapshot's own date.
                        retrieved = aircraft.Snapshots[aircraft.Snapshots.Count - 1].date.ToString("MM/dd/yy");
                        if (aircraft.Snapshots[aircraft.Snapshots.Count - 1].TimeIn != null)
                            retrieved = ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 1].TimeIn)).Date.ToString("MM/dd/yy");
                        else
                            retrieved = ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 2].TimeIn)).Date.ToString("MM/dd/yy");
                        break;
                    case LabelData.Date_Out:
                        // When the latest snapshot has no TimeOut, the one before it is used. With
                        // only one snapshot, index -1 throws and the label stays empty. The "/" in
                        // "MM/dd/yy" is replaced by the current culture's date separator.
                        if (aircraft.Snapshots[aircraft.Snapshots.Count - 1].TimeOut != null)
                            retrieved = ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 1].TimeOut)).Date.ToString("MM/dd/yy");
                        else
                            retrieved = ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 2].TimeOut)).Date.ToString("MM/dd/yy");
                        break;
                    case LabelData.Manufacturer:
                        retrieved = aircraft.aircraftModel.make.makeName;
                        break;
                    case LabelData.Model:
                        retrieved = aircraft.aircraftModel.modelName;
                        break;
                    case LabelData.Owner:
                        retrieved = aircraft.owner;
                        break;
                    case LabelData.Rate:
                        retrieved = aircraft.rate.ToString();
                        break;
                    case LabelData.Reserved_1:
                        retrieved = "NOT_IMPLEMENTED";
                        break;
                    case LabelData.Reserved_2:
                        retrieved = "NOT_IMPLEMENTED";
                        break;
                    case LabelData.Reserved_3:
                        retrieved = "NOT_IMPLEMENTED";
                        break;
                    case LabelData.Tail_Number:
                        retrieved = aircraft.tail;
                        break;
                    case LabelData.Time_Out:
                        // Gives 24-hour HH:mm with zero padding, so 9:05 becomes "09:05".
                        if (aircraft.Snapshots[aircraft.Snapshots.Count - 1].TimeOut != null)
                            retrieved = ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 1].TimeOut)).TimeOfDay.Hours.ToString().PadLeft(2, '0') + ":" + ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 1].TimeOut)).TimeOfDay.Minutes.ToString().PadLeft(2, '0');
                        else
                            retrieved = ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 2].TimeOut)).TimeOfDay.Hours.ToString().PadLeft(2, '0') + ":" + ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 2].TimeOut)).TimeOfDay.Minutes.ToString().PadLeft(2, '0');
                        break;
                    case LabelData.Time_In:
                        if (aircraft.Snapshots[aircraft.Snapshots.Count - 1].TimeIn != null)
                            retrieved = ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 1].TimeIn)).TimeOfDay.Hours.ToString().PadLeft(2, '0') + ":" + ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 1].TimeIn)).TimeOfDay.Minutes.ToString().PadLeft(2, '0');
                        else
                            retrieved = ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 2].TimeIn)).TimeOfDay.Hours.ToString().PadLeft(2, '0') + ":" + ((DateTime)(aircraft.Snapshots[aircraft.Snapshots.Count - 2].TimeIn)).TimeOfDay.Minutes.ToString().PadLeft(2, '0');
                        break;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return retrieved;
        }

        private void RefreshLabel()
        {
            // Text with <u> tags is drawn underlined as TextMeshPro rich text, which marks
            // aircraft that have notes.
            if (!String.IsNullOrWhiteSpace(userAircraft.notes))
            {
                m_txtLabel.text = "<u>" + RetrieveLabelString(UserProfile.currentUser.userPrefs.labelTagline1, userAircraft) + "</u>";
            }
            else
            {
                m_txtLabel.text = RetrieveLabelString(UserProfile.currentUser.userPrefs.labelTagline1, userAircraft);
            }
            // The second text field holds taglines 2 and 3 on two lines.
            m_txtMakeModel.text = RetrieveLabelString(UserProfile.currentUser.userPrefs.labelTagline2, userAircraft) + "\n" + RetrieveLabelString(UserProfile.currentUser.userPrefs.labelTagline3, userAircraft);
        }

        public void SetTruTow(bool isOn)
        {
            activeTruTow = isOn;

            if (m_TruTow != null)
                m_TruTow.gameObject.SetActive(isOn);
            if (m_TruTow.redReticle)
                redReticle = true;
            // Dragging the view itself is turned off while the Tru-Tow icon is shown, so only the
            // icon moves the aircraft.
            canDrag = !isOn;
        }
        #endregion API Methods

        #region Base Class Overrides
        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Opens up the details dialog of an aircraft.
        /// </summary>
        protected override Dialog OpenDetailsDialog()
        {
            // Returns null when the aircraft HUD is disabled in the build config, so no dialog is
            // made.
            if (!BuildConfig.current.aircraftHUDEnabled)
            {
                return null;
            }

            AircraftDetailsDialog aircraftDetailsDialog = AircraftDetailsDialog.Create(userAircraft, snapshotDate, m_LabelContainer.parent);
            // The label is rebuilt from userAircraft when the dialog closes, so it shows any
            // changes made while the dialog was open.
            aircraftDetailsDialog.onCloseDialogCB += OnClosed_DetailsDialog;

            return aircraftDetailsDialog;
        }
        #endregion Base Class Overrides

        #region Events
        private void OnClosed_DetailsDialog(Dialog dialog)
        {
            // Unsubscribing means the handler runs once for each dialog and does not stay attached
            // to a closed one.
            dialog.onCloseDialogCB -= OnClosed_DetailsDialog;

            RefreshLabel();
        }
        #endregion Events

        #region static API Methods
        public static AircraftView Create(UserAircraft userAircraft, DateTime snapshotDate, ContactPointController contactPointController, Transform parent = null, Transform labelContainer = null)
        {
            // The prefab is loaded from Resources on every call, and its root must carry an
            // AircraftView component.
            var p = Resources.Load<GameObject>("Facility/AircraftView");
            var go = GameObject.Instantiate<GameObject>(p);
            go.transform.SetParent(parent);
            var result = go.GetComponent<AircraftView>();
            result.Initialize(userAircraft, snapshotDate, contactPointController, labelContainer);
            return result;
        }
        #endregion static API Methods
    }
}
