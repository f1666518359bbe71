/*
 * UI references for one entry in an emoji list.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmojiItem : MonoBehaviour
{
	public int index;

	public Text name;

	public GameObject buyBtnGO;

	public GameObject bkgGO;

	public Image selectBkgGO;

	public GameObject keepGO;
}
