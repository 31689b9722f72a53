using System;
using UnityEngine;

/// <summary>
/// Pages laid side by side under content, pageWidth apart. While active, a horizontal drag with
/// mouse button 0 moves them and, on release, snaps to the next or previous page, or back.
/// </summary>
public class ScrollSnap : MonoBehaviour
{
    [SerializeField] Transform content = null;
    [SerializeField] float pageWidth = 1080f;
    [SerializeField] float snapSeconds = 0.2f;

    public event Action OnStartDrag;
    public event Action<int> OnFinishSnap;

    int pageCount;
    int page;
    bool dragging;
    bool snapping;
    float dragStartX;
    float snapSpeed;

    float PageX { get { return -page * pageWidth; } }

    public void InitPages(int pageCount, int startPage)
    {
        this.pageCount = pageCount;
        var index = 0;
        for (int i = 0; i < content.childCount; i++)
        {
            var child = content.GetChild(i);
            // Only active children are pages, so an inactive template among them is skipped.
            if (child.gameObject.activeSelf)
            {
                child.localPosition = new Vector3(pageWidth * index++, child.localPosition.y, child.localPosition.z);
            }
        }
        SetPagePosition(startPage, 0);
    }

    /// <summary>
    /// Moves to the page at once, or over second seconds and then raises OnFinishSnap.
    /// </summary>
    public void SetPagePosition(int page, float second)
    {
        this.page = page;
        snapping = second > 0f;
        if (snapping)
        {
            snapSpeed = Math.Abs(PageX - content.localPosition.x) / second;
        }
        else
        {
            MoveContent(PageX);
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            dragging = true;
            snapping = false;
            dragStartX = Input.mousePosition.x;
            OnStartDrag?.Invoke();
        }
        if (dragging)
        {
            var delta = Input.mousePosition.x - dragStartX;
            MoveContent(PageX + delta);
            if (!Input.GetMouseButton(0))
            {
                dragging = false;
                // A drag over a fifth of a page turns it: leftward to the next page.
                if (Math.Abs(delta) > pageWidth * 0.2f)
                {
                    page = Mathf.Clamp(page - Math.Sign(delta), 0, pageCount - 1);
                }
                SetPagePosition(page, snapSeconds);
            }
        }
        else if (snapping)
        {
            var x = content.localPosition.x;
            var step = snapSpeed * Time.deltaTime;
            if (Math.Abs(PageX - x) <= step)
            {
                MoveContent(PageX);
                snapping = false;
                OnFinishSnap?.Invoke(page);
            }
            else
            {
                MoveContent(x + Math.Sign(PageX - x) * step);
            }
        }
    }

    void MoveContent(float x)
    {
        content.localPosition = new Vector3(x, content.localPosition.y, content.localPosition.z);
    }
}
