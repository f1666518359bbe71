using UnityEngine;

/// <summary>
/// Coins that fly from a point of the UI to the gold counter (the active GoldGrow) and vanish
/// there. Each coin is a copy of prefabs/ui/goldFly carrying this component.
/// </summary>
public class GoldFly : MonoBehaviour
{
	const float FLY_TIME = 0.5f;
	// Gap between the starts of two coins of one burst.
	const float COIN_GAP = 0.06f;

	Vector3 from;
	float waitTime;
	float flyPass;
	bool playSound;

	/// <summary>
	/// Coins from panelPos, a point relative to the centre of the race HUD (MazeGame.gamePanel).
	/// </summary>
	public static void ShowGoldFly(Vector2 panelPos, int count, Vector2 spread, float delay, bool silent)
	{
		Transform hud = FindObjectOfType<MazeGame>().gamePanel.transform;
		ShowCoins(hud.TransformPoint(panelPos), count, spread, delay, silent);
	}

	/// <summary>
	/// Coins from the UI object from. from is on the same canvas as the counter, so its world
	/// position is used as it is and the camera is not needed.
	/// </summary>
	public static void ShowGoldFly(Camera cam, GameObject from, int count, Vector2 spread, float delay, bool silent)
	{
		ShowCoins(from.transform.position, count, spread, delay, silent);
	}

	/// <summary>
	/// count coins start around start, spread at most spread.x/y apart on each side, delay
	/// seconds from now one after another. Unless silent, the last coin sounds on arrival.
	/// </summary>
	static void ShowCoins(Vector3 start, int count, Vector2 spread, float delay, bool silent)
	{
		GoldGrow counter = FindObjectOfType<GoldGrow>();
		if (counter == null)
		{
			return;
		}
		for (int i = 0; i < count; i++)
		{
			GameObject coin = Instantiate(Resources.Load(GameRes.UI_GOLDFLY)) as GameObject;
			coin.transform.SetParent(counter.transform, false);
			coin.transform.position = start;
			coin.transform.localPosition += new Vector3(Random.Range(-spread.x, spread.x), Random.Range(-spread.y, spread.y), 0);
			GoldFly fly = coin.AddComponent<GoldFly>();
			fly.from = coin.transform.localPosition;
			fly.waitTime = delay + i * COIN_GAP;
			fly.playSound = !silent && i == count - 1;
		}
	}

	void Update()
	{
		if (waitTime > 0)
		{
			waitTime -= Time.unscaledDeltaTime;
			return;
		}
		flyPass += Time.unscaledDeltaTime;
		// The counter is the coin's parent, so the flight ends at local zero.
		transform.localPosition = Vector3.Lerp(from, Vector3.zero, flyPass / FLY_TIME);
		if (flyPass >= FLY_TIME)
		{
			if (playSound)
			{
				FmodAudioSystem.PlayOneShot(GameRes.UI_SFX_SAVECOIN);
			}
			Destroy(gameObject);
		}
	}
}
