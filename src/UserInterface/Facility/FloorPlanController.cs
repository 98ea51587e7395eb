/*
 * Builds and rebuilds the floor plan of one facility: Start signs in from the serialized sign-in
 * answer, fills the facility folder, hooks the timeline and shows the first facility. ShowFacility
 * clears both containers and creates every view. OnChange_Date runs at the end of ShowFacility and
 * on each timeline date change, putting each view in that day's pose and showing only the aircraft
 * in the facility that day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Data.Json;
using Data.User;
using UserInterface.Facility.Timeline;
using UserInterface.Tab;

namespace UserInterface.Facility
{
    /// <summary>
    /// The start: signs in with the sign-in answer, fills the facility folder, shows the first
    /// facility with its obstacles and aircraft, and moves every view with the timeline's date.
    /// </summary>
    public class FloorPlanController : MonoBehaviour
    {
        [SerializeField]
        TextAsset m_SignInAnswer;
        [SerializeField]
        Transform m_EntityContainer;
        [SerializeField]
        Transform m_LabelContainer;
        [SerializeField]
        ContactPointController m_ContactPointController;
        [SerializeField]
        TimelineController m_Timeline;
        [SerializeField]
        ListBoxItem_Facility_Folder m_FacilityFolder;

        /// <summary>
        /// OnChange_Date reads this, so ShowFacility sets it before its own call to OnChange_Date.
        /// </summary>
        UserFacility m_Facility;
        readonly List<EntityView> m_Views = new List<EntityView>();

        void Start()
        {
            UserProfile.SignIn(m_SignInAnswer.text);
            m_FacilityFolder.Initialize(UserProfile.currentUser.facilities, null);
            m_Timeline.onDateChangedCB += OnChange_Date;
            m_Timeline.onResetClickedCB += date => m_Timeline.ResetTimeline();
            // The signed-in user needs at least one facility here.
            ShowFacility(UserProfile.currentUser.facilities[0]);
            m_Timeline.gameObject.SetActive(true);
        }

        /// <summary>The facility's view, the obstacles in it on the date and its aircraft of any date.</summary>
        public void ShowFacility(UserFacility facility)
        {
            // Unity destroys these at the end of the frame, so old views linger briefly but are no
            // longer in m_Views.
            foreach (Transform child in m_EntityContainer)
                Destroy(child.gameObject);
            foreach (Transform child in m_LabelContainer)
                Destroy(child.gameObject);
            m_Views.Clear();

            m_Facility = facility;
            DateTime date = m_Timeline.selectedDate;
            FacilityView facilityView = FacilityView.Create(facility, date, m_ContactPointController, m_EntityContainer, m_LabelContainer);
            facilityView.onSelectFacilityCB += ShowFacility;
            m_Views.Add(facilityView);

            foreach (UserObstacle obstacle in UserProfile.currentUser.obstacles.Where(o => o.GetFacilityID(date) == facility.id))
            {
                // Obstacles and aircraft are children of the facility view, so their anchored
                // positions are in its space; every label goes to the shared label container.
                ObstacleView view = ObstacleView.Create(obstacle, date, m_ContactPointController, facilityView.transform, m_LabelContainer);
                view.onSelectFacilityCB += ShowFacility;
                m_Views.Add(view);
            }
            // Aircraft are created for every date, so a date change only shows or hides them,
            // while obstacles are filtered once by this date.
            foreach (UserAircraft aircraft in UserProfile.currentUser.GetAircraftInFacilityOnAnyDate(facility.id))
                m_Views.Add(AircraftView.Create(aircraft, date, m_ContactPointController, facilityView.transform, m_LabelContainer));

            foreach (EntityView view in m_Views)
                view.onChangedEntityCB += changed => m_Timeline.Refresh();
            m_Timeline.SetFacility(facility.id);
            OnChange_Date(date);
        }

        /// <summary>Every view takes its pose on the date; only aircraft in the facility then are shown.</summary>
        void OnChange_Date(DateTime date)
        {
            foreach (EntityView view in m_Views)
            {
                view.SetSnapshotDate(date);
                // An aircraft is hidden on days when its snapshot places it elsewhere, including
                // facility 0 before its first snapshot.
                if (view is AircraftView aircraftView)
                    view.SetShown(aircraftView.userAircraft.GetFacilityID(date) == m_Facility.id);
            }
        }
    }
}
