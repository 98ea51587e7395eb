/*
 * Lets a list item be dragged vertically: drag start lifts it to its grandparent and draws it on
 * top, and drag end puts it back at its old index under parentList unless isDropped was set during
 * the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableListBoxItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private int siblingIndex;
    public Transform parentList;
    [HideInInspector] public bool isDropped;
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        
     Debug.Log("Begin Drag");
        siblingIndex = transform.GetSiblingIndex();
        // Leaving the list frees the item from the list's own ordering while it follows the
        // pointer.
        transform.parent = transform.parent.parent;
        transform.SetAsLastSibling();
        transform.position = new Vector3(transform.position.x, Input.mousePosition.y);
        // With raycasts off, pointer events reach objects beneath the dragged item.
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        Debug.Log("Dragging...");
        transform.position = new Vector3(transform.position.x, Input.mousePosition.y);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("End Drag");
        if (!isDropped)
        {
            transform.parent = parentList;
            transform.SetSiblingIndex(siblingIndex);
        }

        // Reset so the next drag starts as not dropped.
        isDropped = false;
        gameObject.GetComponent<UnityEngine.UI.Image>().raycastTarget = true;
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
