/*
 * Builds the obstacle dialog. It looks the facility up by ID among the current user's facilities
 * and keeps it so the inherited select can show it, then writes the obstacle's description, type
 * name, status category name and the facility's names.
 */
using System.Linq;
using UnityEngine;
using Data.Json;
using Data.User;

namespace UserInterface.Dialogs
{
    /// <summary>An obstacle's description, type, status and the facility it is in.</summary>
    public class ObstacleDetailsDialog : FacilitySelectDialog
    {
        public static ObstacleDetailsDialog Create(UserObstacle obstacle, uint facilityID, Transform parent)
        {
            ObstacleDetailsDialog dialog = Create<ObstacleDetailsDialog>("ObstacleDetailsDialog", parent);
            dialog.m_Facility = UserProfile.currentUser.facilities.FirstOrDefault(f => f.id == facilityID);
            // A status with no entry in statusCategories throws KeyNotFoundException here. An
            // unknown facility ID prints "none", and Select then does nothing.
            dialog.m_txtMessage.text = obstacle.description
                + "\nType: " + obstacle.obstacleType.name
                + "\nStatus: " + UserProfile.currentUser.userPrefs.statusCategories[obstacle.status].name
                + "\nFacility: " + (dialog.m_Facility == null ? "none" : dialog.m_Facility.nameA + " " + dialog.m_Facility.nameB);
            return dialog;
        }
    }
}
