/*
 * Scrolls every child Image left, each a little faster than the one before, and wraps it back to
 * the right side.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloudManager : MonoBehaviour
{
	private RectTransform[] clouds;

	private void Start()
	{
		Image[] images = base.GetComponentsInChildren<Image>();
		this.clouds = new RectTransform[images.Length];
		for (int i = 0; i < images.Length; i++)
		{
			this.clouds[i] = images[i].GetComponent<RectTransform>();
		}
	}

	private void Update()
	{
		for (int i = 0; i < this.clouds.Length; i++)
		{
			Vector2 anchoredPosition = this.clouds[i].anchoredPosition;
			// Speed is 10 + 2i units per second, so child 3 moves at 16.
			anchoredPosition.x -= Time.deltaTime * (10 + i * 2);
			// Passing -600 moves the cloud to 600, so each one loops across a 1200-unit span.
			if (anchoredPosition.x <= -600f)
			{
				anchoredPosition.x = 600f;
			}
			this.clouds[i].anchoredPosition = anchoredPosition;
		}
	}
}
