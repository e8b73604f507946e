/*
 * Lets the left and right arrow keys move the horizontal snapping scroll view on this object back
 * or forward one screen.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

public class ScrollingArrows : MonoBehaviour
{
  private HorizontalScrollSnap scrollview;

  public void Start()
  {
    scrollview = GetComponent<HorizontalScrollSnap>();
  }

  void Update()
  {
    if (Input.GetKeyDown(KeyCode.LeftArrow))
    {
      scrollview.PreviousScreen();
    }
    else if (Input.GetKeyDown(KeyCode.RightArrow))
    {
      scrollview.NextScreen();
    }
  }
}
