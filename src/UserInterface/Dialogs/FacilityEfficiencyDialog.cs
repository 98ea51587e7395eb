/*
 * Opens a dialog about one facility and rewrites its message each time a date is set.
 * SetSnapshotDate picks the current user's aircraft whose snapshot for that day places them in the
 * facility, and reports their summed outline area as a percentage of the facility's own outline
 * area.
 */
using System;
using System.Linq;
using UnityEngine;
using Data.Json;
using Data.User;

namespace UserInterface.Dialogs
{
    /// <summary>How much of a facility's floor the aircraft in it on the date cover.</summary>
    public class FacilityEfficiencyDialog : FacilitySelectDialog
    {
        public static FacilityEfficiencyDialog Create(UserFacility facility, bool flag, DateTime snapshotDate, Transform parent)
        {
            FacilityEfficiencyDialog dialog = Create<FacilityEfficiencyDialog>("FacilityEfficiencyDialog", parent);
            dialog.m_Facility = facility;
            dialog.SetSnapshotDate(snapshotDate);
            return dialog;
        }

        public void SetSnapshotDate(DateTime snapshotDate)
        {
            UserAircraft[] parked = UserProfile.currentUser.aircraft.Where(a => a.GetFacilityID(snapshotDate) == m_Facility.id).ToArray();
            // Areas come straight from the outlines with no scaling. For example, two aircraft of
            // area 300 and 200 in a facility of area 2000 give 25.0%.
            float share = 100f * parked.Sum(a => a.GetArea()) / m_Facility.GetArea();
            m_txtMessage.text = $"{m_Facility.nameA} {m_Facility.nameB} {snapshotDate:MM/dd/yy}: {parked.Length} aircraft cover {share:0.0}% of the floor";
        }
    }
}
