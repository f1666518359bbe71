/*
 * Drives a gold pickup: it joins the game's shared per-tick update to spin its glow, deletes
 * itself at start in single-player games, and on Collect plays its pickup animation. For the local
 * player's own pickup it then flies gold to the counter and refreshes the finish panel's total.
 */
using UnityEngine;
using System.Collections;

public class MazeGold : MonoBehaviour
{
    public GameObject bkgEffect;
    public BoxCollider boxCollider;
    private Animator animator;
    private MazeGame game;
    private MazeWidget mw;

    void Start()
    {
        animator = GetComponentInChildren<Animator>();
        game = FindObjectOfType<MazeGame>();
        game.onInvokeUpdate += InvokeUpdate;
        mw = GetComponent<MazeWidget>();
        if (game.isSinglePlayer)
        {
            MazeCell cell = game.mazeWay.GetCell(mw.m_Pos.m_Row, mw.m_Pos.m_Col, false);
            cell.widgets.Remove(mw);
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (game != null)
        {
            game.onInvokeUpdate -= InvokeUpdate;
            game = null;
        }
    }

    public void Collect(bool isSelf)
    {
        // A disabled collider marks the gold as already taken, so repeated calls do nothing.
        if (!boxCollider.enabled)
            return;

        bkgEffect.SetActive(false);
        boxCollider.enabled = false;
        animator.SetInteger("AnimState", 1);
        if (isSelf)
            StartCoroutine("UpdateGoldNum");
    }

	private IEnumerator UpdateGoldNum()
	{
		yield return new WaitForSeconds (0.7f);
		Vector3 goldPos = game.director.mianCamera.WorldToViewportPoint(transform.position);
		Vector2 sizeDelta = game.gamePanel.GetComponent<RectTransform>().rect.size;
		// Shifting the 0..1 viewport value by 0.5 and scaling by the panel size gives panel
		// coordinates centred on the middle, so viewport (0.75, 0.25) on an 800x600 panel becomes
		// (200, -150).
		goldPos.x -= 0.5f;
		goldPos.y -= 0.5f;
		goldPos.x *= sizeDelta.x;
		goldPos.y *= sizeDelta.y;
		goldPos.z = 0.0f;
		GoldFly.ShowGoldFly(new Vector2(goldPos.x, goldPos.y), 1, Vector2.zero, 0.0f, true);
        game.finishPanel.goldGrow.SetNumber(GameUser.Instance().gold, false, 1.2f);
	}

    public void InvokeUpdate()
    {
        if (game.status == MazeGame.Status.RUNNING &&
		    bkgEffect != null && bkgEffect.activeSelf &&
            mw.IsInVisible(game.selfRole.curPoint))
        {
            // Facing the camera first and then turning about its forward axis at -40 degrees per
            // second keeps the glow flat to the view while it spins.
            bkgEffect.transform.rotation = game.director.mianCamera.transform.rotation;
            bkgEffect.transform.rotation = Quaternion.AngleAxis(-Time.time * 40, game.director.mianCamera.transform.forward) * 
                bkgEffect.transform.rotation;
        }
    }
}
