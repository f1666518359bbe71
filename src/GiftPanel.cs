using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The timed free gift of the finish panel. Opening it gives the gold at once and records the
/// gift for Business's wait to the next one (giftCount, giftTime); closing it shows that wait.
/// </summary>
public class GiftPanel : MonoBehaviour
{
	public const int GIFT_GOLD = 20;

	public Text rewardText;

	public static void CreateGiftPanel(GameObject parent)
	{
		GameObject go = Instantiate(Resources.Load(GameRes.UI_GIFTPANEL)) as GameObject;
		go.transform.SetParent(parent.transform, false);

		GameUser user = GameUser.Instance();
		user.gold += GIFT_GOLD;
		GameUser.Save();
		int giftCount = int.Parse(Storage.ReadConfig("giftCount", "0"));
		Storage.WriteConfig("giftCount", (giftCount + 1).ToString());
		Storage.WriteConfig("giftTime", ((int)DateTime.Now.TimeOfDay.TotalSeconds).ToString());

		go.GetComponent<GiftPanel>().rewardText.text = string.Format("+{0}", GIFT_GOLD);
		GoldFly.ShowGoldFly(Camera.main, go, 10, new Vector2(60, 60), 0.3f, false);
		GoldGrow counter = FindObjectOfType<GoldGrow>();
		if (counter != null)
		{
			counter.SetNumber(user.gold, false, 0.8f);
		}
	}

	/// <summary>
	/// Wired to the panel's button: closes it and lets Business show the wait to the next gift.
	/// </summary>
	public void OnOk()
	{
		Destroy(gameObject);
		FindObjectOfType<Business>().UpdateBusiness(true, true);
	}
}
