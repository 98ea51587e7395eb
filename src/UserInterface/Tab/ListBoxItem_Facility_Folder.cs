/*
 * A folder row in a list box that groups facility rows. The rows are kept as siblings placed right
 * after the folder in the same parent, not as its children, and are shown or hidden as the folder
 * opens and closes. Initialize creates one row per facility. OnDrop moves a dragged row into this
 * folder after taking it out of any folder under the row's current parent list. The open state
 * lives in isOpen, which only OnClick_Item changes. SortToTop lifts the folder and its rows to the
 * top of the parent.
 */
using System.Collections.Generic;
using System.Linq;
using Data.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UserInterface.Generic;
using UserInterface.Tab;

namespace UserInterface.Tab
{
    public class ListBoxItem_Facility_Folder : MonoBehaviour,IDropHandler

    {
        /// <summary>
        /// Counts only the rows tracked in m_FacilityItems, which Initialize, RemoveModel and
        /// OnDrop keep up to date.
        /// </summary>
        public int FacilityCount { get { return m_FacilityItems.Count; } }

        [SerializeField] GameObject m_PrefabListBoxFacility;
        [SerializeField] RectTransform m_Arrow;//フォルダの内部リスト欄を開閉した際回転するアローの欄を参照する
        [SerializeField] private GameObject listContents;//子リストボックス
        private bool isOpen = false;//フォルダが開いているか否か
        public Text labelText;

        public int folderID;
        public string folderName;

        public List<ListBoxItem> m_FacilityItems = new List<ListBoxItem>();

     
        public ListBoxItem[] Initialize(UserFacility[] facilities, ListBoxItem_AircraftModel.AircraftModelCallback onChangedFavoriteCB
        ) {
            for (int i = 0; i < facilities.Length; i++)
            {
                UserFacility facility = facilities[i];
               
                ListBoxItem lbi = ListBoxItem.Create(m_PrefabListBoxFacility, facility.nameA);
                lbi.userData = facility;
                // Placed as OnDrop places a dropped item: right after the folder, hidden while it is closed.
                m_FacilityItems.Add(lbi);
                lbi.GetComponent<DraggableListBoxItem>().parentList = this.transform.parent;
                lbi.transform.SetParent(this.transform.parent);
                // Keeps the order of the facilities array: with the folder at sibling index 3,
                // facility 0 goes to 4 and facility 1 goes to 5.
                lbi.transform.SetSiblingIndex(this.transform.GetSiblingIndex() + 1 + i);
                lbi.gameObject.SetActive(isOpen);
            }



            GetComponent<Toggle>().isOn = false;

            // Returns every tracked row, including rows that were added before this call.
            return m_FacilityItems.ToArray();
        }

        /// <summary>
        /// Goes through OnClick_Item so the arrow and the rows change together. It does nothing
        /// when the folder is already closed.
        /// </summary>
        public void Collapse()
        {
            if (isOpen)
                OnClick_Item();
        }

     

        public void OnClick_Item()//inspector上で開閉ボタンに設定済み
        {
            isOpen = !isOpen;

            //開いている時三角ボタンを回転
            if (isOpen)
            {
                // Turns the arrow a quarter turn clockwise to show the open state, and zero turns
                // it back.
                m_Arrow.localEulerAngles = new Vector3(0f, 0f, -90f);
            }
            else
            {
                m_Arrow.localEulerAngles = Vector3.zero;
            }

            //子要素を開閉する
            {
                foreach (ListBoxItem lbi in m_FacilityItems)
                {
                    lbi.gameObject.SetActive(isOpen);
                }
            }
        }


        public void RemoveModel(int modelID)
        {
            // Matches rows by the id of their UserFacility, so every row's userData must hold one.
            // An unknown id leaves the list unchanged.
            int index = m_FacilityItems.FindIndex(lbi => ((UserFacility)lbi.userData).id == modelID);
            if (index >= 0)
            {
                ListBoxItem lbi = m_FacilityItems[index];
                m_FacilityItems.RemoveAt(index);
                Destroy(lbi.gameObject);
            }
        }

    
        public void SortToTop()
        {
            // Each SetAsFirstSibling pushes the rows moved before it down, so going from last to
            // first keeps the list order. Rows A and B end up as A, B, and the folder then becomes
            // F, A, B.
            for (int i = m_FacilityItems.Count - 1; i >= 0; i--)
            {
                m_FacilityItems[i].transform.SetAsFirstSibling();
            }
            transform.SetAsFirstSibling();
        }

        public void OnDrop(PointerEventData eventData)
        {
            Debug.Log("Dropped");
            GameObject myDraggedObject;
            //Append the item to the parent

            //Change the parent of the dragged object to the folder's list.
            myDraggedObject = eventData.pointerDrag;
            if (myDraggedObject == null)
            {
                return;
            }
            DraggableListBoxItem dragObjectProp = myDraggedObject.GetComponent<DraggableListBoxItem>();
            if (dragObjectProp == null)
            {
                return;
            }
            dragObjectProp.isDropped = true;
            ListBoxItem script = myDraggedObject.GetComponent<ListBoxItem>();
            // An item taken from a folder, this one too, leaves that folder first.
            foreach (ListBoxItem_Facility_Folder folder in dragObjectProp.parentList.GetComponentsInChildren<ListBoxItem_Facility_Folder>())
            {
                // List.Remove does nothing for a folder that does not hold the row.
                folder.m_FacilityItems.Remove(script);
            }
            m_FacilityItems.Add(script);
            dragObjectProp.parentList = this.transform.parent;
            dragObjectProp.transform.SetParent(dragObjectProp.parentList);
          
                   
            // Puts the row straight under the folder, so the most recently dropped row is listed
            // first.
            dragObjectProp.transform.SetSiblingIndex(this.transform.GetSiblingIndex() + 1);
            //　フォルダにオブジェクトが入った時、ラベル表記を相応の表記に変える処理
            if (m_FacilityItems.Count > 0)
            {
                // Shows the count next to the name, for example "Tools (3)".
                labelText.text = folderName + " (" + m_FacilityItems.Count.ToString() + ")";
            }
            else
            {
                labelText.text = folderName;
            }
        




            // Lets the row receive pointer hits again after the drop.
            myDraggedObject.GetComponent<Image>().raycastTarget = true;
            if (this.isOpen == false)
            {
                // Hides the row while the folder is closed, matching how Initialize places rows.
                myDraggedObject.SetActive(false);
            }

        }


    }
}
