using Alsanor.DiamondDash.Foundation.Signals;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Horizontal snapping pager over a ScrollRect. Page i sits at normalized position i/(NumPages-1).
/// With IsEndless set, every snap ends on page 1 and the owner rotates the page contents.
/// </summary>
public class Pagination : MonoBehaviour
{
    /// <summary>
    /// A reference to the scroll rect that represents the "View Window" of our Pagination
    /// </summary>
    public ScrollRect scrollRect;

    public bool IsEndless = false;

	public Signal<float> CurrentPageIndexSignal => _currentPageIndexSignal;

	/// <summary>
    /// The total number of pages available in our pagination
    /// </summary>
	public int NumPages { get; private set; }

    private Signal<float> _currentPageIndexSignal = new Signal<float>();

	/// <summary>
	/// Dispatches when this pagination Snaps somewhere, passes the page number it Snapped to.
	/// </summary>
	public Signal <int> SnappedToPage = new Signal<int >();

    private Coroutine   _snapRoutine;           //Internal reference to our current co-rotuine (used for snapping stuff around)
    private int         _currentTargetPage = 0;   //Stores the current target page in our display

    private bool        _isDragging;
    private float       _dragStartTime;
    private float       _dragStartNormalizedPosition;
    private int         _dragStartPage;

	public void AddPage(Transform pageTransform)
    {
        NumPages++;
		// Positioned using the new count as its page number, which wraps to index 0 until the
		// owner repositions the pages.
		CalculatePagePostion(pageTransform,NumPages);
	}

	public void CalculatePagePostion(Transform pageTransform,int pageNumber)
	{
		ResizeContent();
		int index = pageNumber % NumPages;
		Vector2 viewportSize = scrollRect.viewport.rect.size;
		RectTransform pageTrans = pageTransform as RectTransform;
		// Centres the pages on the content. Example with 3 pages: indexes 0, 1, 2 sit at -1, 0 and
		// +1 viewport widths.
		float indexOffset = (NumPages - 1f) / 2f;
		pageTrans.anchoredPosition = new Vector2(viewportSize.x * (index - indexOffset), 0f);
		pageTrans.sizeDelta = viewportSize;
		CurrentPageIndexSignal.Dispatch(GetCurrentPage());
	}

	public void ResizeContent()
	{
		Vector2 viewportSize = scrollRect.viewport.rect.size;
		float contentWidth = viewportSize.x * NumPages;
		scrollRect.content.sizeDelta = new Vector2(contentWidth, scrollRect.content.sizeDelta.y);
	}

	private float _oldPos = 0;
	void Update()
    {
		// Any touch or left mouse press counts as a drag, wherever it happens on screen.
		bool isTouching = Input.touchCount > 0 || Input.GetMouseButton(0);

        if (isTouching)
        {
            if (!_isDragging)
            {
                _dragStartTime = Time.time;
                _dragStartNormalizedPosition = scrollRect.normalizedPosition.x;
                _dragStartPage = GetCurrentPage();
            }

            _isDragging = true;
        }
        else if(_isDragging)
        {
            _isDragging = false;
            if(_snapRoutine == null)
            {
                SnapOnDragEnd();
            }
        }
        // Fractional page index, sent only when it changes so that pages resample only on
        // movement.
        float currentPageIndex = scrollRect.normalizedPosition.x * (NumPages - 1);
        if(currentPageIndex != _oldPos)
        {
            _oldPos = currentPageIndex;
            CurrentPageIndexSignal.Dispatch(currentPageIndex);
        }
	}

    /// <summary>
    /// Returns the index of the page currently visible in our Scrollrect Window
    /// </summary>
    public int GetCurrentPage()
    {
        return PositionToPage(scrollRect.normalizedPosition.x);
    }

    //Converts viewport position [0,1] to an appropriate page index number
    private int PositionToPage(float position)
    {
        // Example with 4 pages: position 0.5 gives round(1.5), which is 2.
        return Mathf.Clamp(Mathf.RoundToInt(position * (NumPages - 1)), 0, NumPages - 1);
    }

    //Called when our drag ends.
    //This basically just figures out what page we want to snap to, then snaps to it
    private void SnapOnDragEnd()
    {
		int currentPage = GetCurrentPage();
		float pageDistance = 1f / NumPages;
		// Drag velocity is measured in normalized units per second.
		float minimumDragVelocity = pageDistance / 5f;

		float dragTime = Time.time - _dragStartTime;
		float pageDrag = scrollRect.normalizedPosition.x - _dragStartNormalizedPosition;
		float velocity = pageDrag / dragTime;

		if (Mathf.Abs(velocity) > minimumDragVelocity)
		{
			// A fast flick moves exactly one page from where the drag started, whatever the
			// distance.
			currentPage = _dragStartPage + (int)Mathf.Sign(velocity);
		}
		
		ScrollToPage(currentPage);
	}

	/// <summary>
	/// Move to the specified page
	/// </summary>
	/// <param name="targetPage">The page number we're travelling to.</param>
	/// <param name="snapTimeOverride">If this is specified, snap to the target page using this time. Time is in seconds.</param>
	public Coroutine ScrollToPage(int targetPage, float snapTimeOverride = 0)
	{
		if (IsEndless)
		{
			// Handles only indexes at or above NumPages; a negative index stays negative here and
			// CalculateTargetPosition clamps it to 0.
			targetPage %= NumPages;
		}
		else
		{
			targetPage = Mathf.Clamp(targetPage, 0, NumPages - 1);
		}
		// A new scroll cancels any snap in progress, so only the latest target is ever dispatched.
		if (_snapRoutine != null) StopCoroutine(_snapRoutine);
		_currentTargetPage = targetPage;
		_snapRoutine = StartCoroutine(SnapToPageRoutine(targetPage, snapTimeOverride));
		return _snapRoutine;
	}

	public void ScrollToCurrentPageNoAnimation()
	{
		ScrollToPageNoAnimation(_currentTargetPage);
	}
	
	/// <summary>
	/// Move to the specified page without animating
	/// </summary>
	/// <param name="targetPage">The page number we're travelling to.</param>
	public void ScrollToPageNoAnimation(int targetPage)
	{
		scrollRect.normalizedPosition = CalculateTargetPosition(targetPage);
		_currentTargetPage = targetPage;
		SnappedToPage.Dispatch(targetPage);
	}

	private const float DEFAULT_SNAP_TIME = 0.25f; //The time it takes to snap from one page to another

	/// <summary>
	/// Coroutine Routine that lerps the scrollrect to the target page
	/// </summary>
	private IEnumerator SnapToPageRoutine(int targetPage, float snapTimeOverride)
    {
		Vector2 origin = scrollRect.normalizedPosition;
        Vector2 target = CalculateTargetPosition(targetPage);
        float snapTime = snapTimeOverride > 0 ? snapTimeOverride : DEFAULT_SNAP_TIME;
        float time = 0;
        bool running = true;
        while (running)
        {
            time += Time.deltaTime;
            float lerpParam = Mathf.SmoothStep(0f, 1f, time / snapTime);
            scrollRect.normalizedPosition = Vector2.Lerp(origin, target, lerpParam);
            if (time >= snapTime)
            {
                running = false;
                if(IsEndless)
                {
                    // Endless mode jumps back to the middle page without animation once the snap
                    // ends; _oldPos is set so Update does not dispatch that jump a second time.
                    Vector2 position = CalculateTargetPosition(1);
                    scrollRect.normalizedPosition = position;
                    _oldPos = position.x * (NumPages - 1);
                    CurrentPageIndexSignal.Dispatch(1);
                }
                SnappedToPage.Dispatch(targetPage);
            }
            yield return null;
        }
        _snapRoutine = null;
    }

    //Calculates the normalized scrollrect position for the given target page
    private Vector2 CalculateTargetPosition(int targetPage)
    {
        // With a single page this divides by zero, which gives NaN or infinity before the clamp.
        float targetNormalizePostion = Mathf.Clamp01((float)targetPage / (NumPages - 1));
        Vector2 result = new Vector2(targetNormalizePostion, 0);
        return result;
    }
}
