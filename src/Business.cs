/*
 * Picks at most one promotional panel to show (gift, a 100-gold role purchase, share, video, rate,
 * or a gift countdown) from a daily gift schedule saved through Storage. UpdateBusiness hides
 * every panel and resets the day's counters when the day of year changes. It then gets the
 * remaining wait from InitGiftCount and shows the first panel whose condition holds. Update counts
 * the wait down each frame, calls UpdateBusiness again once 10 seconds remain, and swaps the
 * countdown panel for the gift panel at zero. UpdateCheckTime starts a cooldown that holds back
 * all offers except a gift that is already due.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Business : MonoBehaviour
{
	public GameObject giftGO;

	public GameObject hundredBuyRoleGO;

	public GameObject shareGO;

	public GameObject rateGO;

	public GameObject videoGO;

	public GameObject waitGiftGO;

	public Animator animtor;

	public Text giftTime;

	public GameObject resetGO;

	/// <summary>
	/// Seconds left until the next gift. Update lowers it every frame and InitGiftCount recomputes
	/// it.
	/// </summary>
	private float waitGiftTime = 16777215f;

	public long checkTime;

	public int lockTimes;

	private bool keepBusiness;

	/// <summary>
	/// Static and shared: set elsewhere to ask for a share, video or rate offer, and cleared by
	/// UpdateBusiness once one is shown while a UIManager exists.
	/// </summary>
	private UIManager um;

	public static bool stayShare = false;

	private void Start()
	{
	}

	private void OnEnable()
	{
	}

	public void DisableAnim()
	{
		this.animtor.enabled = false;
	}

	/// <summary>
	/// Starts a 15-second quiet window. Ticks are 100 ns, so UpdateBusiness compares against
	/// 150000000. It also adds one more call that will be held back after the window ends.
	/// </summary>
	public void UpdateCheckTime()
	{
		this.checkTime = DateTime.Now.Ticks;
		this.lockTimes++;
	}

	/// <summary>
	/// Plays the sound only when sound is on and one of the offer panels is showing; the countdown
	/// panel alone does not count.
	/// </summary>
	public void PlayBusiness(string musicEvent)
	{
		if (FmodAudioSystem.isSound)
		{
			if (this.giftGO.activeSelf || this.hundredBuyRoleGO.activeSelf || this.shareGO.activeSelf || this.rateGO.activeSelf || this.videoGO.activeSelf)
			{
				FmodAudioSystem.PlayOneShot(musicEvent);
			}
		}
	}

	/// <summary>
	/// Returns whether a panel is being kept on screen; Update reads the same flag to decide
	/// whether to re-check the schedule.
	/// </summary>
	public bool UpdateBusiness(bool useAnim = true, bool giftWaitForce = false)
	{
		this.um = UnityEngine.Object.FindObjectOfType<UIManager>();
		this.keepBusiness = true;
		this.giftGO.SetActive(false);
		this.hundredBuyRoleGO.SetActive(false);
		this.shareGO.SetActive(false);
		this.rateGO.SetActive(false);
		this.videoGO.SetActive(false);
		this.waitGiftGO.SetActive(false);
		DateTime now = DateTime.Now;
		int dayOfYear = now.DayOfYear;
		int nowSeconds = (int)now.TimeOfDay.TotalSeconds;
		string giftDay = Storage.ReadConfig("dayGiftTime", "0");
		// The first call on a new day restarts the schedule: count 0, with the timer starting now.
		if (giftDay != dayOfYear.ToString())
		{
			Storage.WriteConfig("dayGiftTime", dayOfYear.ToString());
			Storage.WriteConfig("giftCount", "0");
			Storage.WriteConfig("giftTime", nowSeconds.ToString());
		}
		this.InitGiftCount();
		int shopRole = this.CheckShopRoles();
		// Priority order: gift due, then the cooldown window or leftover locked calls, then a
		// share request, then an affordable role, then a countdown within 10 s. A call that
		// reaches the cooldown check after the window uses up one lockTimes.
		if (this.waitGiftTime <= 0f)
		{
			this.giftGO.SetActive(true);
		}
		else if (DateTime.Now.Ticks - this.checkTime < 150000000L || this.lockTimes-- > 0)
		{
			// With giftWaitForce the countdown panel appears even during the cooldown.
			if (giftWaitForce)
			{
				this.waitGiftGO.SetActive(true);
				this.keepBusiness = true;
			}
			else
			{
				this.keepBusiness = false;
			}
		}
		else if (Business.stayShare)
		{
			if (UnityEngine.Random.Range(0, 2) == 0 && this.um != null)
			{
				this.shareGO.SetActive(true);
			}
			else if (MetaUnity.invokeMeta(6, "{\"page\":\"main\",\"entry\":\"\"}") == "true")
			{
				this.videoGO.SetActive(true);
			}
			else
			{
				this.rateGO.SetActive(true);
			}
			if (this.um != null)
			{
				Business.stayShare = false;
			}
		}
		else if (shopRole != -1)
		{
			this.hundredBuyRoleGO.SetActive(true);
		}
		else if (this.waitGiftTime <= 10f)
		{
			this.waitGiftGO.SetActive(true);
		}
		else
		{
			this.keepBusiness = false;
		}
		this.animtor.enabled = useAnim;
		return this.keepBusiness;
	}

	/// <summary>
	/// Returns the index in RolesRes.roles of the first role that is not owned, costs exactly 100
	/// gold and is affordable, or -1 if there is none.
	/// </summary>
	public int CheckShopRoles()
	{
		GameUser gameUser = GameUser.Instance();
		for (int i = 0; i < RolesRes.roles.Count; i++)
		{
			RoleResItem roleResItem = RolesRes.roles[i];
			if (!gameUser.roles.Contains(roleResItem.roleId) && gameUser.gold >= roleResItem.spendGold && roleResItem.spendGold == 100f)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The wait grows with the day's gift count: 180 s, then 720 s, then 1800 s, measured from the
	/// saved start second. Example: count 0, start 3600, now 3700 gives 80 s left. A missing count
	/// reads as 10, which gives 1800 s.
	/// </summary>
	private void InitGiftCount()
	{
		DateTime now = DateTime.Now;
		int nowSeconds = (int)now.TimeOfDay.TotalSeconds;
		int giftCount = int.Parse(Storage.ReadConfig("giftCount", "10"));
		int timerStart = int.Parse(Storage.ReadConfig("giftTime", nowSeconds.ToString()));
		if (giftCount == 0)
		{
			this.waitGiftTime = timerStart + 180 - nowSeconds;
		}
		else if (giftCount == 1)
		{
			this.waitGiftTime = timerStart + 720 - nowSeconds;
		}
		else
		{
			this.waitGiftTime = timerStart + 1800 - nowSeconds;
		}
	}

	private void Update()
	{
		this.waitGiftTime -= Time.unscaledDeltaTime;
		// The schedule is re-checked only when nothing is kept on screen, or when the kept panel
		// is the countdown.
		if (!this.keepBusiness || (this.keepBusiness && this.waitGiftGO.activeSelf))
		{
			if (this.waitGiftTime <= 10f && !this.waitGiftGO.activeSelf && !this.giftGO.activeSelf)
			{
				this.UpdateBusiness(true, false);
			}
			if (this.waitGiftTime <= 0f && this.waitGiftGO.activeSelf)
			{
				this.waitGiftGO.SetActive(false);
				this.giftGO.SetActive(true);
			}
		}
		if (this.waitGiftGO.activeSelf)
		{
			// Shows the countdown as MM:SS; 75.4 s gives "01:15".
			this.giftTime.text = string.Format("{0:D2}:{1:D2}", (int)this.waitGiftTime / 60, (int)this.waitGiftTime % 60);
		}
	}
}
