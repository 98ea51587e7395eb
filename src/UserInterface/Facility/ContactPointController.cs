using UnityEngine;

namespace UserInterface.Facility
{
    /// <summary>Handed to every view; no member of it is used yet.</summary>
    public class ContactPointController : MonoBehaviour
    {
    }
}
