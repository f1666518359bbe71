/*
 * Runs the tutorial maze's arrow hints. Each running frame it checks whether the local role stands
 * on one of the scripted cells and, after half a second there, plays that cell's arrow animation;
 * only a swipe matching the shown arrow is passed to the game. It also sets the bot's route and
 * reborn point, and shows or hides two help overlays while raising a stopTheGame flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MazeGuide : MonoBehaviour
{
	private MazeGame game;

	private const int animIdle = 0;
	private const int animUp = 1;
	private const int animRight = 2;
	private const int animLeft = 4;

	public Animator myAnim;
	public TouchBase touchBase;

    [HideInInspector]
	public List<MazePos> botWays = new List<MazePos>(); //bot guide in maze game

    //当ai在这些位置时，触发提示
    private Dictionary<string, int> guideSteps = new Dictionary<string, int>();
	private bool inHand;

	private float m_fStayTime = 0.5f;
	private String m_sCurrentPos = "4x2";
	private int cacheAnimIndex;

    public GameObject objGuidLayer1;
    public GameObject objGuidLayer2;
    public bool stopTheGame;

	public MazePos GetP2RebornPoint()
	{
		MazePos lRebornPos = new MazePos(9, 9);

        botWays.Clear();
        botWays.Add(new MazePos(9, 9));
		return lRebornPos;
	}

	void Start()
	{
		game = FindObjectOfType<MazeGame>();
        // Keys are column first, then row, matching Update's format, so "4x9" is column 4, row 9;
        // values must equal the arrow type numbers that OnGesture compares against.
        guideSteps.Add("4x2", animUp);
        guideSteps.Add("4x9", animRight); 
        guideSteps.Add("9x9", animUp);
        guideSteps.Add("9x15", animLeft);
        guideSteps.Add("0x15", animUp);
        guideSteps.Add("0x22", animRight);
        guideSteps.Add("4x22", animUp);

		botWays.Clear();
		botWays.Add(new MazePos(6, 25));

		touchBase.RegistArrowTapFunc(OnGesture);
	}

	private void OnGesture(TouchBase.TouchBaseType touchType, TouchBase.ArrowType arrowType, Vector3 touchPos)
	{
		if (Application.isEditor && touchType == TouchBase.TouchBaseType.TouchFinished)
			return;

		// cacheAnimIndex is nonzero only on frames where a hint is playing, so swipes at other
		// times, or in another direction, never reach game.cacheArrow.
		if (cacheAnimIndex != animIdle && cacheAnimIndex == (int)arrowType)
			game.cacheArrow = arrowType;
	}

	void Update()
	{
		if (game.status == MazeGame.Status.RUNNING)
		{
			if (inHand)
				game.lockTouch = true;

			game.director.ZoomOut();
	
			cacheAnimIndex = animIdle;
			MazePos lPos = game.selfRole.curPoint;
			String lCurrentPos = string.Format("{0}x{1}", lPos.m_Col, lPos.m_Row);
			if (guideSteps.ContainsKey(lCurrentPos))   
			{
				// The timer resets only on leaving the guide cells, so moving straight from one
				// guide cell to the next shows the new hint at once.
				m_fStayTime -= Time.deltaTime;
				if (m_fStayTime < 0.0f)
				{
                    // While the director's panel is open the hint stays idle and cacheAnimIndex
                    // stays cleared, so no swipe is accepted.
                    if (game.director.panel.gameObject.activeSelf)
                    {
                        myAnim.SetInteger("AnimState", cacheAnimIndex);
                    } else
                    {
                        cacheAnimIndex = guideSteps[lCurrentPos];
                        myAnim.SetInteger("AnimState", cacheAnimIndex);
                    }
				}
			} else {
				m_fStayTime = 0.5f;
				myAnim.SetInteger("AnimState", animIdle);
			}
			touchBase.InvokeUpdate();
		}
		else
			myAnim.SetInteger("AnimState", animIdle);
	}

    public void ShowHelp(MazePos pos)
    {
        if (pos.m_Col == 9 && pos.m_Row == 12)
        {
            objGuidLayer1.SetActive(true);
            objGuidLayer1.GetComponent<Animator>().SetInteger("AnimState", 0);
        } else if (pos.m_Col == 0 && pos.m_Row == 18)
        {
            objGuidLayer2.SetActive(true);
            objGuidLayer2.GetComponent<Animator>().SetInteger("AnimState", 0);
        }
        // The flag is raised for any position, even one matching neither overlay.
        stopTheGame = true;
    }

    public void HideLayer(int layer)
    {
        if (layer == 1)
        {
            objGuidLayer1.GetComponent<Animator>().SetInteger("AnimState", 1);
        }
        else if (layer == 2)
        {
            objGuidLayer2.GetComponent<Animator>().SetInteger("AnimState", 1);
        }
        StartCoroutine("StartTheGame");
    }

    IEnumerator StartTheGame()
    {
        // A real-time wait, so the 0.6 s delay elapses even with the time scale at zero.
        yield return new WaitForSecondsRealtime(0.6f);
        stopTheGame = false;
    }
}
