using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the game's panels. Subclasses redeclare Start, OnEnable, OnDisable and Update and call
/// the base versions, so these are protected and not virtual.
/// </summary>
public class BasePanel : MonoBehaviour
{
	/// <summary>
	/// Raised while the panel is closing or leaving; button handlers ignore taps while it is set.
	/// </summary>
	[HideInInspector]
	public bool isEnd;

	/// <summary>
	/// The panel's open/close animator. AnimState 0 opens (win), 2 opens (lose), 1 closes.
	/// </summary>
	public Animator switchAnim;

	private GameObject nextPanel;
	private float switchLeft;

	protected void Start()
	{
		LocalizationLabel();
	}

	protected void OnEnable()
	{
		// A panel shown again accepts taps again.
		isEnd = false;
	}

	protected void OnDisable()
	{
		// The switch animation goes back to its opening state, as an animator does when its
		// object is hidden, so the panel opens again the next time it is shown.
		if (switchAnim != null)
		{
			switchAnim.SetInteger("AnimState", 0);
		}
	}

	protected void Update()
	{
		// A pending NextPanel waits for the close animation, in unscaled time.
		if (nextPanel != null)
		{
			switchLeft -= Time.unscaledDeltaTime;
			if (switchLeft <= 0)
			{
				SwitchToNext();
			}
		}
	}

	/// <summary>
	/// Hides this panel and shows next. With a switch animator the close animation plays first.
	/// </summary>
	public void NextPanel(GameObject next)
	{
		isEnd = true;
		nextPanel = next;
		UIManager.showPanel = next.name;
		if (switchAnim == null)
		{
			SwitchToNext();
			return;
		}
		PlaySwitchAnim(1, true);
		switchLeft = switchAnim.GetCurrentAnimatorStateInfo(0).length;
	}

	private void SwitchToNext()
	{
		GameObject next = nextPanel;
		nextPanel = null;
		gameObject.SetActive(false);
		next.SetActive(true);
	}

	/// <summary>
	/// Loads the named scene.
	/// </summary>
	public void NextScene(string name)
	{
		LoadingPanel.NextScene(name);
	}

	/// <summary>
	/// Sets the switch animation state: 0 win, 2 lose, 1 close. useAnim runs the animator; false
	/// only sets the state with the animator stopped.
	/// </summary>
	public void PlaySwitchAnim(int state, bool useAnim)
	{
		switchAnim.enabled = useAnim;
		switchAnim.SetInteger("AnimState", state);
	}

	/// <summary>
	/// Labels are the Text objects named after their localization key ("txt..."); each gets the
	/// string of its key, keeping its current text when the key is missing.
	/// </summary>
	public void LocalizationLabel()
	{
		foreach (Text label in GetComponentsInChildren<Text>())
		{
			if (label.gameObject.name.StartsWith("txt"))
			{
				label.text = Localization.getLocalString(label.gameObject.name, label.text);
			}
		}
	}
}
