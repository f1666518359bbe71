/*
 * A modal message box with either one OK button or agree/refuse buttons. ShowDialog creates it
 * from a prefab and stores the mode, text and callback before Unity runs Start. Start then picks
 * the button group, shows the text and counts the dialog as open. Each button handler destroys the
 * dialog and reports a Response to the callback. dialogCount rises in Start and falls in
 * OnDestroy, so it tracks how many dialogs are open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogPanel : BasePanel
{
	public enum Mode
	{
		Single,
		Choose
	}

	public enum Response
	{
		Ok,
		Agree,
		Refuse
	}

	/// <summary>
	/// Receives the button the user chose; it may be null.
	/// </summary>
	public delegate void OnResponse(DialogPanel.Response response);

	public static int dialogCount = 0;

	public Text mText;

	public GameObject single;

	public GameObject choose;

	private DialogPanel.OnResponse onResponse;

	private DialogPanel.Mode mode;

	private string text;

	/// <summary>
	/// Whether an OK triggered with isOverstepEvent true still calls the callback.
	/// </summary>
	private bool overstepEvent;

	/// <summary>
	/// When set, an OK with isOverstepEvent true is ignored and the dialog stays open.
	/// </summary>
	private bool disAbleOverStepEvent;

	public static DialogPanel ShowDialog(GameObject parent, DialogPanel.Mode mode, string text, DialogPanel.OnResponse onResponse = null, bool overstepEvent = true, bool disAbleOverStepEvent = false)
	{
		GameObject dialogGO = UnityEngine.Object.Instantiate(Resources.Load(GameRes.UI_DIALOG)) as GameObject;
		RectTransform rect = dialogGO.GetComponent<RectTransform>();
		rect.SetParent(parent.GetComponent<RectTransform>());
		// The z of -700 places the dialog in front of its parent; the size matches the root Canvas
		// so it covers the whole screen.
		rect.anchoredPosition3D = new Vector3(0f, 0f, -700f);
		rect.sizeDelta = (UnityEngine.GameObject.Find("Canvas").transform as RectTransform).sizeDelta;
		rect.localScale = Vector3.one;
		DialogPanel dialog = dialogGO.GetComponent<DialogPanel>();
		dialog.mode = mode;
		dialog.text = text;
		dialog.onResponse = onResponse;
		dialog.overstepEvent = overstepEvent;
		dialog.disAbleOverStepEvent = disAbleOverStepEvent;
		return dialog;
	}

	private void Start()
	{
		base.Start();
		if (this.mode == DialogPanel.Mode.Single)
		{
			this.single.SetActive(true);
			this.choose.SetActive(false);
		}
		else
		{
			this.single.SetActive(false);
			this.choose.SetActive(true);
		}
		this.mText.text = this.text;
		DialogPanel.dialogCount++;
	}

	private void OnDestroy()
	{
		DialogPanel.dialogCount--;
	}

	/// <summary>
	/// Only Single mode responds. When isOverstepEvent is true, the dialog closes silently if
	/// overstepEvent is false, and is left untouched if disAbleOverStepEvent is set.
	/// </summary>
	public void OnOk(bool isOverstepEvent)
	{
		if (this.mode != DialogPanel.Mode.Single)
		{
			return;
		}
		if (this.disAbleOverStepEvent && isOverstepEvent)
		{
			return;
		}
		// Destroy is deferred to the end of the frame, so the callback below still runs on a live
		// object.
		UnityEngine.Object.DestroyObject(base.gameObject);
		if (this.onResponse != null && ((isOverstepEvent && this.overstepEvent) || !isOverstepEvent))
		{
			this.onResponse(DialogPanel.Response.Ok);
		}
	}

	public void OnAgree()
	{
		UnityEngine.Object.DestroyObject(base.gameObject);
		if (this.onResponse != null)
		{
			this.onResponse(DialogPanel.Response.Agree);
		}
	}

	public void OnRefuse()
	{
		UnityEngine.Object.DestroyObject(base.gameObject);
		if (this.onResponse != null)
		{
			this.onResponse(DialogPanel.Response.Refuse);
		}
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
}
