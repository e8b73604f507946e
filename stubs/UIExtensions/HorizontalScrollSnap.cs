// Stand-in for Unity UI Extensions' HorizontalScrollSnap: pages over its content's children (headless: the content slides to the current page, nothing draws).
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        // The object whose children are the pages, laid out left to right; this object when unset.
        public Transform content;

        public int CurrentPage { get; private set; }

        Transform Pages { get { return content != null ? content : transform; } }

        public void GoToScreen(int screenIndex)
        {
            CurrentPage = Mathf.Clamp(screenIndex, 0, Mathf.Max(0, Pages.childCount - 1));
            // The content slides so that the current page sits where the scroll view is.
            if (content != null && content.childCount > 0)
                content.localPosition = new Vector3(-content.GetChild(CurrentPage).localPosition.x, content.localPosition.y, content.localPosition.z);
        }

        public void NextScreen()
        {
            GoToScreen(CurrentPage + 1);
        }

        public void PreviousScreen()
        {
            GoToScreen(CurrentPage - 1);
        }

        // The page whose x is nearest the position's.
        public int GetPageforPosition(Vector3 pos)
        {
            Transform pages = Pages;
            int page = 0;
            float best = float.MaxValue;
            for (int i = 0; i < pages.childCount; i++)
            {
                float distance = Mathf.Abs(pages.GetChild(i).position.x - pos.x);
                if (distance < best)
                {
                    best = distance;
                    page = i;
                }
            }
            return page;
        }
    }
}
