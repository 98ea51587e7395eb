/*
 * Opens the inspector-set URL when a button calls OnClick_Button.
 */
using UnityEngine;

public class ButtonLink : MonoBehaviour
{
    [SerializeField] private string m_Url = "";

    public void OnClick_Button()
    {
        Application.OpenURL(m_Url);
    }
}
