using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Add to TextMeshPro UI text to open the html URLs by click its url.
/// </summary>  
[RequireComponent(typeof(TextMeshProUGUI))]
public class TMPLink : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData evData)
    {
        TextMeshProUGUI pTextMeshPro = GetComponent<TextMeshProUGUI>();
        int linkIndex
        = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, null);
        // -1 means the click hit no link.
        if (linkIndex == -1)
        {
            return;
        }
        TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
        // The ID from <link="..."> is opened as a URL.
        Application.OpenURL(linkInfo.GetLinkID());
    }
}
