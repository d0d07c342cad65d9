// Stand-in for the scroll snap of Unity UI Extensions (UnityEngine.UI.Extensions). There is no
// touch screen here: Init lays out a page for each child of the list it holds and snaps to the
// first, and the host's swipe selects another child; either writes the child's name into
// ScrollSnap._selectedItem.
namespace UnityEngine.UI.Extensions
{
    public class ScrollSnap : MonoBehaviour
    {
        public string _selectedItem;
    }

    public class HorizontalScrollSnap : MonoBehaviour
    {
        public Transform content;

        /// <summary>The pages it laid out at Init, one for each child the list held then.</summary>
        public int pages;

        public void Init()
        {
            pages = content.childCount;
            GetComponent<ScrollSnap>()._selectedItem = content.GetChild(0).name;
        }

        /// <summary>The host's swipe: false when the list holds no such child.</summary>
        public bool Swipe(string item)
        {
            if (content.Find(item) == null) return false;
            GetComponent<ScrollSnap>()._selectedItem = item;
            return true;
        }
    }
}
