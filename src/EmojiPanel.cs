/*
 * A floating emoji button the player can drag. When released it snaps to the nearer side edge, and
 * its position is saved as "XxY" text under "emojiPosition". Only the button for the user's
 * current emoji theme is shown, along with its matching container. A short tap opens or closes the
 * container instead of moving the button. Choosing an emoji sends its index to
 * MazeGame.PublicEmoji, sends an event through MetaUnity, and closes the container.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EmojiPanel : BasePanel
{
	public GameObject[] emojiBtns;

	public GameObject[] emojiCotains;

	private MazeGame game;

	private Vector2 curPosition;

	private Vector2 startPoint;

	private bool isClick;

	private Canvas canvas;

	private int curEmojiTheme;

	private GameObject emojiBtn;

	private GameObject emojiCotain;

	private void Start()
	{
		base.Start();
		this.curEmojiTheme = GameUser.Instance().curEmojiTheme;
		this.canvas = UnityEngine.GameObject.Find("Canvas").GetComponent<Canvas>();
		this.game = UnityEngine.Object.FindObjectOfType<MazeGame>();
		for (int i = 0; i < this.emojiBtns.Length; i++)
		{
			if (i != this.curEmojiTheme)
			{
				this.emojiBtns[i].SetActive(false);
			}
			else
			{
				this.emojiBtn = this.emojiBtns[i];
				this.emojiCotain = this.emojiCotains[i];
				this.emojiBtn.SetActive(true);
				this.curPosition = (this.emojiBtn.transform as RectTransform).anchoredPosition;
			}
		}
		// The default is the button's placed position, so the first run keeps the layout. A saved
		// "120x-340" splits on 'x' into 120 and -340.
		string saved = Storage.ReadConfig("emojiPosition", string.Format("{0}x{1}", this.curPosition.x, this.curPosition.y));
		this.curPosition = new Vector2(float.Parse(saved.Split(new char[]
		{
			"x"[0]
		})[0]), float.Parse(saved.Split(new char[]
		{
			"x"[0]
		})[1]));
		// Applying the saved point at once also re-clamps it to the current canvas and writes it
		// back.
		this.UpdateToPosition(this.curPosition, true);
	}

	private void OnEnable()
	{
		base.OnEnable();
	}

	private void OnDisable()
	{
		base.OnDisable();
	}

	private void Update()
	{
		base.Update();
	}

	/// <summary>
	/// x only matters by sign. On a 1080-wide canvas a negative x snaps to -484.5 and any other
	/// value to 484.5. The container is shifted to suit the chosen side. y is clamped to keep the
	/// whole button on screen; a 1920-high canvas with a 120-high button allows -900 to 900.
	/// </summary>
	private void UpdateToPosition(Vector2 targetPos, bool immediate = false)
	{
		Vector2 btnSize = (this.emojiBtn.transform as RectTransform).sizeDelta;
		Vector2 canvasSize = (this.canvas.transform as RectTransform).sizeDelta;
		// Stops any running tween so it cannot overwrite the new position.
		iTween.Stop(this.emojiBtn);
		if (targetPos.x < 0f)
		{
			targetPos.x = -canvasSize.x * 0.5f + 55.5f;
			(this.emojiCotain.transform as RectTransform).anchoredPosition = new Vector2(20f, 220f);
		}
		else
		{
			targetPos.x = canvasSize.x * 0.5f - 55.5f;
			(this.emojiCotain.transform as RectTransform).anchoredPosition = new Vector2(8f, 220f);
		}
		if (targetPos.y < btnSize.y * 0.5f - canvasSize.y * 0.5f)
		{
			targetPos.y = btnSize.y * 0.5f - canvasSize.y * 0.5f;
		}
		else if (targetPos.y > canvasSize.y * 0.5f - btnSize.y * 0.5f)
		{
			targetPos.y = canvasSize.y * 0.5f - btnSize.y * 0.5f;
		}
		if (immediate)
		{
			(this.emojiBtn.transform as RectTransform).anchoredPosition = targetPos;
		}
		else
		{
			// Tweens over 0.12 s, and iTween calls MoveGuiElement on this panel with each value.
			iTween.ValueTo(this.emojiBtn, iTween.Hash(new object[]
			{
				"from",
				(this.emojiBtn.transform as RectTransform).anchoredPosition,
				"to",
				targetPos,
				"time",
				0.12f,
				"onupdatetarget",
				base.gameObject,
				"onupdate",
				"MoveGuiElement"
			}));
		}
		// The target is saved right away, even while the tween is still running.
		this.curPosition = targetPos;
		Storage.WriteConfig("emojiPosition", string.Format("{0}x{1}", this.curPosition.x, this.curPosition.y));
	}

	public void MoveGuiElement(Vector2 position)
	{
		(this.emojiBtn.transform as RectTransform).anchoredPosition = position;
	}

	/// <summary>
	/// Each press starts out as a tap; dragging can change that.
	/// </summary>
	public void OnPointerDown(BaseEventData eventData)
	{
		this.startPoint = (eventData as PointerEventData).position;
		this.isClick = true;
		iTween.Stop(this.emojiBtn);
	}

	public void OnDrag(BaseEventData eventData)
	{
		Vector2 position = (eventData as PointerEventData).position;
		// Moving more than 5 screen pixels turns the press into a drag until the next press.
		if ((position - this.startPoint).magnitude > 5f)
		{
			this.isClick = false;
		}
		Vector2 localPoint = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvas.transform as RectTransform, position, this.canvas.worldCamera, out localPoint);
		// The button follows the pointer only while the container is closed.
		if (!this.isClick && !this.emojiCotain.activeSelf)
		{
			(this.emojiBtn.transform as RectTransform).anchoredPosition = localPoint;
		}
	}

	public void OnPointerUp(BaseEventData eventData)
	{
		if (this.isClick)
		{
			this.OnEmoji();
		}
		else if (!this.emojiCotain.activeSelf)
		{
			Vector2 localPoint = Vector2.zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvas.transform as RectTransform, (eventData as PointerEventData).position, this.canvas.worldCamera, out localPoint);
			this.UpdateToPosition(localPoint, false);
		}
	}

	/// <summary>
	/// The pressed button's name selects emoji 0–4. An unknown name still plays the sound, may
	/// record the achievement, and closes the container.
	/// </summary>
	public void OnPublicEmoji(GameObject go)
	{
		if (base.isEnd)
		{
			return;
		}
		FmodAudioSystem.PlayOneShot("event:/UI/button");
		switch (go.name)
		{
		case "BtnHappy":
			this.game.PublicEmoji(0);
			MetaUnity.invokeMeta(4097, "emoji_happy");
			break;
		case "BtnCry":
			this.game.PublicEmoji(1);
			MetaUnity.invokeMeta(4097, "emoji_cry");
			break;
		case "BtnAngry":
			this.game.PublicEmoji(2);
			MetaUnity.invokeMeta(4097, "emoji_angry");
			break;
		case "BtnSmile":
			this.game.PublicEmoji(3);
			MetaUnity.invokeMeta(4097, "emoji_smile");
			break;
		case "BtnEmbarrassed":
			this.game.PublicEmoji(4);
			MetaUnity.invokeMeta(4097, "emoji_embarrassed");
			break;
		}
		// The first-emoji achievement is not recorded during the game guide.
		if (!NetWorkManager.IsGameGuide)
		{
			AchieveSystem.WriteAchieve(AchieveSystem.FstSendEmj);
		}
		this.emojiCotain.SetActive(false);
	}

	public void OnEmoji()
	{
		if (base.isEnd)
		{
			return;
		}
		FmodAudioSystem.PlayOneShot("event:/UI/button");
		this.emojiCotain.SetActive(!this.emojiCotain.activeSelf);
	}
}
