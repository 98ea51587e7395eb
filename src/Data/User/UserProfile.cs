/*
 * Keeps the signed-in user's data in one static profile. SignIn deserializes the sign-in answer
 * JSON, marks the result logged in and replaces currentUser, which until then is an empty,
 * signed-out profile. The permission checks test membership in the profile's lists. The aircraft
 * query scans every aircraft's snapshots for the facility, whatever their date.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Data.Json;
using UserInterface.Facility;

namespace Data.User
{
    public enum WritePermission
    {
        Facilities,
        Obstacles
    }

    public enum UserPermission
    {
        Hangar4caster
    }

    public class UserPrefs
    {
        /// <summary>AircraftView.LabelData numbers.</summary>
        public int labelTagline1;
        public int labelTagline2;
        public int labelTagline3;
        public AircraftView.LabelSize labelTagSize;
        /// <summary>
        /// Keyed by an entity's status number; ObstacleDetailsDialog indexes it directly.
        /// </summary>
        public Dictionary<int, StatusCategory> statusCategories = new Dictionary<int, StatusCategory>();
    }

    /// <summary>The signed-in user's data, as the sign-in answer gives it.</summary>
    public class UserProfile
    {
        /// <summary>A signed-out profile until SignIn.</summary>
        public static UserProfile currentUser { get; private set; } = new UserProfile();

        public bool isLoggedIn;
        public UserPrefs userPrefs = new UserPrefs();
        public UserFacility[] facilities = new UserFacility[0];
        public UserAircraft[] aircraft = new UserAircraft[0];
        public UserObstacle[] obstacles = new UserObstacle[0];
        public List<WritePermission> writeAccess = new List<WritePermission>();
        public List<UserPermission> permissions = new List<UserPermission>();

        public static void SignIn(string signInAnswer)
        {
            // Newtonsoft sets only the members the JSON contains, so missing arrays and lists keep
            // their empty initial values.
            UserProfile user = JsonConvert.DeserializeObject<UserProfile>(signInAnswer);
            // This is set after deserializing, so any isLoggedIn value in the answer is
            // overwritten.
            user.isLoggedIn = true;
            currentUser = user;
        }

        public bool HasWriteAccess(WritePermission permission)
        {
            return writeAccess.Contains(permission);
        }

        public bool HasPermission(UserPermission permission)
        {
            return permissions.Contains(permission);
        }

        /// <summary>Every aircraft with a snapshot in that facility.</summary>
        public UserAircraft[] GetAircraftInFacilityOnAnyDate(uint facilityID)
        {
            // One snapshot in the facility on any date is enough, even when the aircraft has moved
            // elsewhere since.
            return aircraft.Where(a => a.Snapshots.Any(s => s.facilityID == facilityID)).ToArray();
        }
    }
}
