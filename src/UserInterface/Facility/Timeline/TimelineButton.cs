/*
 * Wraps a toggle, a background image and a label so that timeline year, month and hour buttons can
 * be driven through simple properties. Each property reads and writes its component directly.
 * Initialize must run before use, to join a toggle group and set the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.Facility.Timeline
{
    /// <summary>
    /// This script is used to handle both MonthButton and YearButton
    /// </summary>
    public sealed class TimelineButton : MonoBehaviour
    {
        #region Private Fields

        [SerializeField]
        Image m_Background;
        [SerializeField]
        Toggle m_Toggle;
        [SerializeField]
        Text m_txtLabel;

        #endregion

        #region Public Propeties

        public bool interactable
        {
            get
            {
                return m_Toggle.interactable;
            }

            set
            {
                m_Toggle.interactable = value;
            }
        }

        public bool isOn
        {
            get
            {
                return m_Toggle.isOn;
            }

            set
            {
                m_Toggle.isOn = value;
            }
        }

        public Color backgroundColor
        {
            get
            {
                return m_Background.color;
            }

            set
            {
                m_Background.color = value;
            }
        }

        public FontStyle fontStyle
        {
            get
            {
                return m_txtLabel.fontStyle;
            }

            set
            {
                m_txtLabel.fontStyle = value;
            }
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// Changes the toggle state without raising its value-changed event, so callers can mirror
        /// a selection without triggering their own handlers again.
        /// </summary>
        public void SetIsOnWithoutNotify(bool isOn)
        {
            m_Toggle.SetIsOnWithoutNotify(isOn);
        }
        /// <summary>
        /// Joining a Unity ToggleGroup means that switching this toggle on turns the group's other
        /// toggles off.
        /// </summary>
        public void Initialize(ToggleGroup toggleGroup, string label)
        {
            //set toggle group
            m_Toggle.group = toggleGroup;
            //set text
            m_txtLabel.text = label;
        }
        #endregion
    }

}
