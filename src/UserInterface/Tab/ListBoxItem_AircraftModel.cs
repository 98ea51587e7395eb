/*
 * Holds only a callback type that receives an aircraft model.
 */
using UnityEngine;
using Data.Json;

namespace UserInterface.Tab
{
    public class ListBoxItem_AircraftModel : MonoBehaviour
    {
        public delegate void AircraftModelCallback(AircraftModel model);
    }
}
