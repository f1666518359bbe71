/*
 * A one-shot effect: Show turns it on for 1.2 seconds, then Stop hides it and reports its index to
 * the callback.
 */
using UnityEngine;

public class EffectStar : MonoBehaviour
{
	public delegate void AfterShow(int index);

	private float showTime;

	public int curIndex;

	private EffectStar.AfterShow afterShow;

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	public void Show(int index, EffectStar.AfterShow delt)
	{
		this.curIndex = index;
		this.afterShow = delt;
		base.gameObject.SetActive(true);
		this.showTime = 1.2f;
	}

	/// <summary>
	/// Also usable to end the effect early; the callback runs before the object is deactivated.
	/// </summary>
	public void Stop()
	{
		if (this.afterShow != null)
		{
			this.afterShow(this.curIndex);
		}
		this.showTime = 0f;
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (this.showTime > 0f)
		{
			this.showTime -= Time.deltaTime;
			if (this.showTime <= 0f)
			{
				this.Stop();
			}
		}
	}
}
