/*
 * Stretches this RectTransform's right anchor by its child count (anchorMax.x 1 with 4 children
 * becomes 4), zeroes the right offset, then re-initialises any HorizontalScrollSnap above it so it
 * uses the new width.
 */
using UnityEngine;

public class AlignRectWidthToParent : MonoBehaviour {

    void Awake()
    {
        RectTransform trans = GetComponent<RectTransform>();
        RectTransform parentTrans = GetComponentInParent<RectTransform>();
        if (trans != null && parentTrans != null)
        {
            trans.anchorMax = new Vector2(trans.anchorMax.x * transform.childCount, trans.anchorMax.y);
            trans.offsetMax = new Vector2(0, trans.offsetMax.y);
        }

        HorizontalScrollSnap hss = gameObject.GetComponentInParent<HorizontalScrollSnap>();
        if (hss)
        {
            hss.Initialize();
        }
    }
}
