using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Achievement notice: icon, title and gold reward, shown for a few seconds and then removed.
/// Notices shown together are stacked downwards.
/// </summary>
public class TipPanel : MonoBehaviour
{
	const float SHOW_TIME = 2.5f;
	const float STACK_GAP = 120f;

	static int showing;

	public Image icon;
	public Text title;
	public Text reward;

	float showLeft = SHOW_TIME;

	public static void ShowTip(GameObject parent, string iconPath, string title, int reward)
	{
		GameObject go = Instantiate(Resources.Load(GameRes.UI_ACHIEVETIP)) as GameObject;
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition += new Vector3(0, -STACK_GAP * showing, 0);
		showing++;
		TipPanel tip = go.GetComponent<TipPanel>();
		tip.icon.sprite = Resources.Load(iconPath, typeof(Sprite)) as Sprite;
		tip.title.text = title;
		tip.reward.text = string.Format("+{0}", reward);
	}

	void Update()
	{
		// Unscaled, so the notice also goes away while the game is paused.
		showLeft -= Time.unscaledDeltaTime;
		if (showLeft <= 0)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		showing--;
	}
}
