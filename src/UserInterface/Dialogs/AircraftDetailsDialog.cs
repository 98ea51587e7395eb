/*
 * Builds the aircraft details dialog from its prefab and fills its message: the date as MM/dd/yy,
 * then one line for each AircraftView.LabelData value, its name with underscores as spaces
 * followed by RetrieveLabelString's text for this aircraft, and last the notes.
 */
using System;
using System.Linq;
using UnityEngine;
using Data.Json;
using UserInterface.Facility;

namespace UserInterface.Dialogs
{
    public class AircraftDetailsDialog : Dialog
    {
        /// <summary>Lists every label datum of the aircraft, then its notes.</summary>
        public static AircraftDetailsDialog Create(UserAircraft aircraft, DateTime date, Transform parent)
        {
            AircraftDetailsDialog dialog = Create<AircraftDetailsDialog>("AircraftDetailsDialog", parent);
            dialog.m_txtMessage.text = date.ToString("MM/dd/yy") + "\n" + string.Join("\n", Enum.GetValues<AircraftView.LabelData>()
                .Select(d => d.ToString().Replace('_', ' ') + ": " + AircraftView.RetrieveLabelString((int)d, aircraft))) + "\nNotes: " + aircraft.notes;
            return dialog;
        }
    }
}
