using UnityEngine;
using UnityEngine.UI;
using Data.Json;

namespace UserInterface.Dialogs
{
    /// <summary>
    /// A dialog built from its prefab in Resources/Dialogs. Closing raises onCloseDialogCB and
    /// destroys it.
    /// </summary>
    public class Dialog : MonoBehaviour
    {
        public delegate void OnCloseDialogCallback(Dialog dialog);
        public event OnCloseDialogCallback onCloseDialogCB;

        [SerializeField]
        protected Text m_txtMessage;

        public void OnClick_Close()
        {
            onCloseDialogCB?.Invoke(this);
            Destroy(gameObject);
        }

        protected static T Create<T>(string prefab, Transform parent) where T : Dialog
        {
            return Instantiate(Resources.Load<GameObject>("Dialogs/" + prefab), parent).GetComponent<T>();
        }
    }

    /// <summary>A dialog about one facility whose select shows that facility.</summary>
    public class FacilitySelectDialog : Dialog
    {
        public delegate void OnSelectFacilityCallback(UserFacility facility);
        public event OnSelectFacilityCallback onSelectFacilityCB;

        protected UserFacility m_Facility;

        public void OnClick_Select()
        {
            if (m_Facility != null)
                onSelectFacilityCB?.Invoke(m_Facility);
        }
    }
}
