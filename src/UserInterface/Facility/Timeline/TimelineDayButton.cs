/*
 * Labels a day toggle with its number and places it in a toggle group, so selecting one day clears
 * the others in that group.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.Facility.Timeline
{
    public sealed class TimelineDayButton : MonoBehaviour
    {
        #region Private Fields

        [SerializeField]
        Toggle m_Toggle;
        [SerializeField]
        Text m_txtDay;

        #endregion

        #region PublicMethods
        public void Initialize(ToggleGroup toggleGroup, int day)
        {
            //set toggle group
            m_Toggle.group = toggleGroup;
            m_txtDay.text = day.ToString();
        }
        #endregion

    }
}
