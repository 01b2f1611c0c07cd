/*
 * Keeps a scroll list inside its bounds while the game UI is on the menu. Each frame it tracks
 * whether mouse button 0 is held and checks the content's anchored position. Vertically, a held
 * drag may overshoot by the threshold margins, and after release the content eases back into the
 * range 0 to endRect. Horizontally it eases back whenever it is outside that range. Easing turns
 * off the ScrollRect's inertia, and pressing turns it back on.
 */
using UnityEngine;

public class ScrollRect : MonoBehaviour
{
    public RectTransform scrollRect;
    /// <summary>
    /// Replaced in Start by the nearest ScrollRect on this object or its parents.
    /// </summary>
    public UnityEngine.UI.ScrollRect rect;
    public bool IsHorizontal;
    [Range(0f, 1000f)]
    public float thresholdStart = 100;
    [Range(0f, 1000f)]
    public float thresholdEnd = 100;
    public int startRect = 200;
    public int endRect = 600;
    [Range(0f, 10f)]
    [SerializeField] float duration=2;
    [Range(0f, 2f)]
    [SerializeField] float timeLerp=1.5f;

    /// <summary>
    /// True while mouse button 0 is held, cleared on the frame it is released.
    /// </summary>
    public bool touched;
    
    void Start()
    {
        rect = GetComponentInParent<UnityEngine.UI.ScrollRect>();
    }
    void Update()
    {
        if (Singleton<GameController>.Instance._SceneUI.Equals(SceneUI.Menu))
        {
            if(Input.GetMouseButton(0))
            {
                rect.inertia = true;
            }
                
            if (Input.GetMouseButton(0))
                touched = true;
            else if (Input.GetMouseButtonUp(0))
                touched = false;

            if (IsHorizontal)
            {
                // There is no threshold or touch check here, so easing runs even during a drag.
                if (scrollRect.anchoredPosition.x < 0)
                    LerpScrollRect(0);
                else if (scrollRect.anchoredPosition.x > endRect)
                    LerpScrollRect(endRect);
            }
            else
            {
                // Example with thresholdStart 100, endRect 600 and thresholdEnd 100: while held, y
                // is pinned within -100 to 700, and once released, y below 0 or above 600 eases
                // back step by step.
                if (scrollRect.anchoredPosition.y < -thresholdStart && touched)
                    scrollRect.anchoredPosition = new Vector2(scrollRect.anchoredPosition.x, -thresholdStart);
                else if (scrollRect.anchoredPosition.y > endRect + thresholdEnd && touched)
                    scrollRect.anchoredPosition = new Vector2(scrollRect.anchoredPosition.x, endRect + thresholdEnd);
                else if (scrollRect.anchoredPosition.y < 0 && !touched)
                    LerpScrollRect(0);
                else if (scrollRect.anchoredPosition.y > endRect && !touched)
                    LerpScrollRect(endRect);
            }
        }
    }

    void LerpScrollRect(int value)
    {
        // timeLerp only ever grows here, so each call's step t grows too. With duration 2 and a
        // start of 1.5, the first step at 60 fps is about 0.76 units. A step never passes the edge.
        timeLerp += Time.deltaTime;
        var t = timeLerp / duration;
        if (IsHorizontal)
        {
            rect.inertia = false;
            // Only an exact match with 0 or endRect moves anything, so any other value leaves the
            // position unchanged.
            if (value.Equals(0))
            {
                scrollRect.anchoredPosition = new Vector2(Mathf.Min(scrollRect.anchoredPosition.x + t, 0), scrollRect.anchoredPosition.y);
            }
            if (value.Equals(endRect))
            {
                scrollRect.anchoredPosition = new Vector2(Mathf.Max(scrollRect.anchoredPosition.x - t, endRect), scrollRect.anchoredPosition.y);
            }
        }
        else
        {
            rect.inertia = false;
            if (value.Equals(0))
            {
                scrollRect.anchoredPosition = new Vector2(scrollRect.anchoredPosition.x, Mathf.Min(scrollRect.anchoredPosition.y + t, 0));
            }
            if (value.Equals(endRect))
            {
                scrollRect.anchoredPosition = new Vector2(scrollRect.anchoredPosition.x, Mathf.Max(scrollRect.anchoredPosition.y - t, endRect));
            }

        }
    }

    public void Left()
    {

    }
    public void Right()
    {

    }
}
