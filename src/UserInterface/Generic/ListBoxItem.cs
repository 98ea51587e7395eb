using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.Generic
{
    /// <summary>A labelled row of a list that carries the data it stands for.</summary>
    public class ListBoxItem : MonoBehaviour
    {
        [SerializeField]
        private Text m_txtLabel;

        public object userData;

        public string label
        {
            get { return m_txtLabel.text; }
            set { m_txtLabel.text = value; }
        }

        public static ListBoxItem Create(GameObject prefab, string label)
        {
            ListBoxItem item = Instantiate(prefab).GetComponent<ListBoxItem>();
            item.label = label;
            return item;
        }
    }
}
