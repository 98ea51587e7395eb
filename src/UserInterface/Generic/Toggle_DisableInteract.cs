/*
 * A toggle that turns non-interactable once it is on and interactable again when turned off, so a
 * user click can only switch it on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.Generic
{
    public class Toggle_DisableInteract : Toggle
    {
        protected override void Awake()
        {
            interactable = !this.isOn;
            this.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(bool isOn)
        {
            interactable = !isOn;
        }
    }
}
