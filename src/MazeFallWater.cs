/*
 * Runs waterfall animators by hand and a water sound only while the sibling MazeWidget reports the
 * self role's current cell as visible. InvokeUpdate is hooked to MazeGame's onInvokeUpdate in
 * Start and unhooked on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class MazeFallWater : MonoBehaviour
{
    public List<Animator> wfs = new List<Animator>();
    public float useTime;

    private MazeGame game;
    private MazeWidget mw;
    private bool beOffset = false;
    private FmodAudioPlayer fp;

    void Start()
    {
        mw = GetComponent<MazeWidget>();
        game = FindObjectOfType<MazeGame>();
        game.onInvokeUpdate += InvokeUpdate;

        beOffset = false;

        fp = FmodAudioPlayer.CreateAudioPlayer("event:/Game/env/water", gameObject, false, transform.position);
        fp.playAuto = false;
        // Playing and then pausing at once lets later Resume calls continue the same sound.
        fp.Play();
        fp.Pause();
    }

    void OnDestroy()
    {
        if (game != null)
        {
            game.onInvokeUpdate -= InvokeUpdate;
        }
    }

    public void InvokeUpdate()
    {
        if (mw.IsInVisible(game.selfRole.curPoint))
        {
            for (int i = 0; i < wfs.Count; ++i)
            {
                if (!beOffset)
                {
                    // On the first visible tick, animator i gets an extra i·useTime/count; four
                    // animators with useTime 2 start 0, 0.5, 1 and 1.5 s apart.
                    wfs[i].Update(Time.unscaledDeltaTime + (i * useTime) / wfs.Count);
                }
                else
                {
                    wfs[i].Update(Time.unscaledDeltaTime);
                }
            }

            beOffset = true;
            fp.Resume();
        }
        else
        {
            fp.Pause();
        }
    }
}
