using UnityEngine;

namespace Data
{
    public static class AppConstants
    {
        public static readonly Color facilityBackingColor = new Color(0.85f, 0.85f, 0.85f, 1f);
        public static readonly Color lockedColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public const string infoPrefix = "Info: ";
    }
}

namespace Data.Config
{
    /// <summary>What this build shows; the details dialogs open only where their HUD is enabled.</summary>
    public class BuildConfig
    {
        public static BuildConfig current = new BuildConfig();

        public bool aircraftHUDEnabled = true;
        public bool facilityHUDEnabled = true;
        public bool obstacleHUDEnabled = true;
    }
}
