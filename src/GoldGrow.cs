using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gold counter: shows a number that counts up (or down) to a new value, and an add button that
/// opens the coin shop of the panel that asked for it.
/// </summary>
public class GoldGrow : MonoBehaviour
{
	public Text goldText;
	public GameObject addBtn;
	/// <summary>
	/// Seconds the count takes to reach a new value.
	/// </summary>
	public float growTime = 0.6f;

	/// <summary>
	/// The panel whose add button was last pressed (null for one that gives no panel); the coin
	/// shop goes back to it.
	/// </summary>
	[HideInInspector]
	public GameObject _lastPannel;

	Action onAdd;
	GameObject addFrom;

	int shownGold;
	int fromGold;
	int toGold;
	float waitTime;
	float growPass;
	bool growing;

	// OnEnable, which follows, draws it.
	void Awake()
	{
		shownGold = GameUser.Instance().gold;
	}

	/// <summary>
	/// Shows gold at once when immediate; otherwise waits delay seconds (unscaled) and then
	/// counts from the shown number to gold.
	/// </summary>
	public void SetNumber(int gold, bool immediate, float delay)
	{
		toGold = gold;
		if (immediate)
		{
			growing = false;
			ShowGold(gold);
			return;
		}
		fromGold = shownGold;
		waitTime = delay;
		growPass = 0;
		growing = true;
	}

	void Update()
	{
		if (!growing)
		{
			return;
		}
		if (waitTime > 0)
		{
			waitTime -= Time.unscaledDeltaTime;
			return;
		}
		growPass += Time.unscaledDeltaTime;
		if (growPass >= growTime)
		{
			growing = false;
			ShowGold(toGold);
		}
		else
		{
			ShowGold(fromGold + (int)((toGold - fromGold) * (double)(growPass / growTime)));
		}
	}

	void ShowGold(int gold)
	{
		shownGold = gold;
		if (gameObject.activeInHierarchy)
		{
			goldText.text = gold.ToString();
		}
	}

	// The number is drawn while the counter is on screen: written as it appears, cleared as it hides
	// (not as the scene unloads it).
	void OnEnable()
	{
		goldText.text = shownGold.ToString();
	}

	void OnDisable()
	{
		if (!gameObject.activeInHierarchy)
		{
			goldText.text = string.Empty;
		}
	}

	/// <summary>
	/// Shows the add button; pressing it calls onAdd. lastPanel is the panel to come back to.
	/// </summary>
	public void EventShowAdd(Action onAdd, GameObject lastPanel = null)
	{
		this.onAdd = onAdd;
		addFrom = lastPanel;
		addBtn.SetActive(true);
	}

	public void EventHideAdd()
	{
		onAdd = null;
		addFrom = null;
		addBtn.SetActive(false);
	}

	/// <summary>
	/// Wired to the add button.
	/// </summary>
	public void OnClickAdd()
	{
		_lastPannel = addFrom;
		if (onAdd != null)
		{
			onAdd();
		}
	}
}
