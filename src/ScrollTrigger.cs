/*
 * Turns drags on this UI object into a one-axis scroll offset, where index n sits at -n * unit,
 * and snaps to a whole index afterwards. During a drag only the previewed offset is reported
 * through onScrollTo. On release a target index is chosen from position plus fling, and Update
 * eases toward it, calling onFocusTo on arrival. startTime 0 marks that no drag is active. Set
 * unit, totalNum and the callbacks before Init.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Scroll trigger.
/// </summary>
public class ScrollTrigger : MonoBehaviour,IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// The unit of next index.
	/// </summary>
	public float unit = 10;
	public bool isVertical = false;
	public int startIndex = 0;

	public int totalNum = 10;

	public delegate void OnScrollTo(float pos);
	public OnScrollTo onScrollTo;
	public delegate void OnFocusTo(int index);
	public OnFocusTo onFocusTo;

	float smoothTime = 0;
	float startTime = 0;
	int curIndex = 0;
	float curPos = 0;
	float targetPos = 0;

	Vector2 startPos;
	float velocity = 0.0F;

	public void Init(int originIndex)
	{
		startIndex = originIndex;
		curIndex = startIndex;
		curPos = -unit * curIndex;
		targetPos = curPos;

		if (onScrollTo != null) {
			onScrollTo (curPos);
		}
		if (onFocusTo != null) {
			onFocusTo (curIndex);
		}
	}

	public void RefreshView(){
		if (onScrollTo != null) {
			onScrollTo (curPos);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		startTime = Time.time;
		startPos = eventData.position;
	}

	public void OnDrag(PointerEventData eventData)
	{
		float diff = isVertical ? (eventData.position.y - startPos.y) : (eventData.position.x - startPos.x);
		if (onScrollTo != null) {
			onScrollTo (curPos + diff);
		}
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		float dragTime = Time.time - startTime;
		Vector2 dpos = eventData.position - startPos;
		float dx = isVertical ? dpos.y : dpos.x;
		// Fling adds a fifth of drag speed. Dragging -100 in 0.25 s from 0 with unit 180 gives
		// fling -80 and (-100 - 80) / 180 = -1, so index 1.
		float fling = dragTime != 0 ? dx / dragTime * 0.2f : 0;
		curPos += isVertical ? dpos.y : dpos.x;
		if (onScrollTo != null) {
			onScrollTo (curPos);
		}

		curIndex = -Mathf.RoundToInt ((curPos + fling) / unit);
		curIndex = curIndex < 0 ? 0 : curIndex;
		curIndex = curIndex > (totalNum-1) ? (totalNum-1) : curIndex;
		targetPos = -curIndex * unit;
		// Easing time is distance / 2000 seconds, clamped to between 0.2 and 1.
		smoothTime = Mathf.Abs ((targetPos - curPos) / 2000);
		smoothTime = smoothTime < 0.2f ? 0.2f : smoothTime;
		smoothTime = smoothTime > 1 ? 1 : smoothTime;
		startTime = 0;
	}

	public void ScrolltoTarget(int nextIndex)
	{
		curIndex = nextIndex;
		targetPos = -nextIndex * unit;
		smoothTime = Mathf.Abs ((targetPos - curPos) / 2000);
		smoothTime = smoothTime < 0.2f ? 0.2f : smoothTime;
		smoothTime = smoothTime > 1 ? 1 : smoothTime;
		startTime = 0;

		// Update moves only while target and position differ, so an unchanged target fires both
		// callbacks here instead.
		if (targetPos == curPos) {
			if (onScrollTo != null) {
				onScrollTo (curPos);
			}
			if (onFocusTo != null) {
				onFocusTo (curIndex);
			}
		}
	}

	void Update()
	{
		if (startTime == 0 && targetPos != curPos) {
			curPos = Mathf.SmoothDamp (curPos, targetPos, ref velocity ,smoothTime);
			// Snapping within 0.01 lets the exact equality below fire onFocusTo.
			if (Mathf.Abs (curPos - targetPos) <= 0.01f) {
				curPos = targetPos;
			}
			if (onScrollTo != null) {
				onScrollTo (curPos);
			}

			if (targetPos == curPos) {
				if (onFocusTo != null) {
					onFocusTo (curIndex);
				}
			}
		}
	}

}
