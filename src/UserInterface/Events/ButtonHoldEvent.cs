/*
 * Fires m_OnHold once the pointer has stayed pressed on this UI element for over one second
 * without the mouse moving more than 10 pixels from where the press began; the pointer handlers
 * arm and disarm a timer that Update advances each frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UserInterface.Events
{
    public class ButtonHoldEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private UnityEvent m_OnHold;
    
        private bool m_IsDown;
        private Vector3 m_StartPosition;
        private float m_TimeElapsed;
    
        public void OnPointerDown(PointerEventData evData)
        {
            m_IsDown = true;
            m_TimeElapsed = 0;
            m_StartPosition = Input.mousePosition;
        }
    
        public void OnPointerUp(PointerEventData evData)
        {
            m_IsDown = false;
            m_TimeElapsed = 0;
        }
    
        private void Update()
        {
            if (!m_IsDown)
                return;
        
            // Moving past the 10-pixel limit cancels the hold for this press, so a new press is
            // needed to start timing again.
            if (Vector3.Distance(Input.mousePosition, m_StartPosition) > 10)
            {
                m_IsDown = false;
                return;
            }

            m_TimeElapsed += Time.deltaTime;
            if (m_TimeElapsed > 1f)
            {
                m_OnHold.Invoke();
                m_IsDown = false;
            }
        }
    }
}
