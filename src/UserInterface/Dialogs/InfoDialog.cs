/*
 * Shows a message dialog with no parent transform and sets its button text. The callback is added
 * to the close event, so it runs just before the dialog is destroyed, and a null callback is
 * skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.Dialogs
{
    public class InfoDialog : Dialog
    {
        [SerializeField]
        private Text m_txtButton;

        /// <summary>Shows the message; closing it calls callback, when there is one.</summary>
        public static InfoDialog Create(string message, string button, Action callback)
        {
            InfoDialog dialog = Create<InfoDialog>("InfoDialog", null);
            dialog.m_txtMessage.text = message;
            dialog.m_txtButton.text = button;
            dialog.onCloseDialogCB += closed => callback?.Invoke();
            return dialog;
        }
    }
}
