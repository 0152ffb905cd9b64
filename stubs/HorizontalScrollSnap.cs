// Stand-in for Unity UI Extensions' HorizontalScrollSnap: pages a horizontal ScrollRect one page at a time.
// Its first child is the content, whose children are the pages; pages are counted from 1. Nothing is
// drawn, so "bringing a page into view" only makes it the page in view.
using UnityEngine;
using UnityEngine.UI;

public class HorizontalScrollSnap : MonoBehaviour
{
    public GameObject NextButton;

    private int pages;
    private int current = 1;
    private int target = 1;

    public int CurrentPage { get { return current; } }
    public int Pages { get { return pages; } }

    public void Initialize()
    {
        pages = transform.childCount > 0 ? transform.GetChild(0).childCount : 0;
        target = Clamp(target);
        current = Clamp(current);
    }

    public void ScrollToPage(int page)
    {
        target = Clamp(page);
    }

    public void moveToTargetInstantly()
    {
        current = target;
    }

    void Start()
    {
        if (NextButton == null) return;
        Button button = NextButton.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(NextScreen);
        }
    }

    public void NextScreen()
    {
        ScrollRect scroll = GetComponent<ScrollRect>();
        if (scroll == null || scroll.enabled)
        {
            target = Clamp(current + 1);
        }
    }

    /// <summary>
    /// The page jumps to the target on the next Update; the real control scrolls there over several
    /// frames.
    /// </summary>
    void Update()
    {
        current = target;
    }

    private int Clamp(int page)
    {
        return System.Math.Clamp(page, 1, System.Math.Max(1, pages));
    }
}
