/*
 * Animates the sprites under a water widget as repeating ripples. Start wraps each child
 * SpriteRenderer in a MazeWaterSingle and subscribes to MazeGame.onInvokeUpdate. Each event steps
 * every ripple, but only while the widget is visible from the player role's current point, so
 * water that is out of sight stays frozen.
 */
using UnityEngine;
using System.Collections.Generic;

public class MazeWater : MonoBehaviour
{
    List<MazeWaterSingle> mws;
    MazeGame game;
    MazeWidget mw;
    /// <summary>
    /// Ripple tints, normalized from 0-255 channel values; each ripple picks one of the two at
    /// random whenever it appears.
    /// </summary>
    public Color c1 = new Color(208f / 255f, 245f / 255f, 1f);
    public Color c2 = new Color(208f / 255f, 252f / 255f, 254f / 255f);
    // Use this for initialization
    void Start()
    {
        mw = GetComponent<MazeWidget>();
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        game = FindObjectOfType<MazeGame>();
        game.onInvokeUpdate += InvokeUpdate;
        mws = new List<MazeWaterSingle>();
        foreach (var sp in sprites)
        {
            mws.Add(new MazeWaterSingle(sp, this));
        }
    }

    void OnDestroy()
    {
        // The handler is removed only if Start found a game.
        if (game != null)
        {
            game.onInvokeUpdate -= InvokeUpdate;
            mws.Clear();
            mws = null;
        }
    }

    public void InvokeUpdate()
    {
        if (mw.IsInVisible(game.selfRole.curPoint))
            for (int i = 0; i < mws.Count; i++)
                mws[i].InvokeUpdate();
    }

    class MazeWaterSingle
    {
        const float lifeTime = 1f;
        SpriteRenderer sp;
        float tims;
        MazeWater mw;
        Vector2 startPos = Vector2.zero;
        public MazeWaterSingle(SpriteRenderer sp, MazeWater mw)
        {
            this.sp = sp;
            this.mw = mw;
            // A negative tims counts up through a hidden delay of 0.5 to 2 seconds, and a positive
            // tims counts down the one-second visible life.
            tims = -UnityEngine.Random.Range(0.5f, 2f);
        }
        public void InvokeUpdate()
        {
            if(tims < 0)
            {
                // Unscaled delta time keeps ripples running at any time scale, but time passes
                // only on the frames when InvokeUpdate is called.
                tims += Time.unscaledDeltaTime;
                if(tims >= 0)
                {
                    tims = lifeTime;
                    sp.gameObject.SetActive(true);
                    sp.color = UnityEngine.Random.Range(0, 2) == 0 ? mw.c1 : mw.c2;
                    startPos.x = UnityEngine.Random.Range(-0.13f, 0.13f);
                    startPos.y = UnityEngine.Random.Range(-0.13f, 0.13f);
                }
            }
            else if(tims > 0)
            {
                tims -= Time.unscaledDeltaTime;
                if(tims <= 0)
                {
                    sp.gameObject.SetActive(false);
                    tims = -UnityEngine.Random.Range(0.5f, 2f);
                }
            }
            
            if(sp.gameObject.activeSelf)
            {
                // pec runs from 0 to 1 over the life. For example, tims 0.25 gives pec 0.75, scale
                // Lerp(0, 0.3, 0.9) = 0.27 and alpha 0.5. Scale tops out at 0.3 from pec 0.83, and
                // fading starts at pec 0.5.
                float pec = 1f - tims / lifeTime;

                float scale = 0.2f;
                float alpha = 1f;
                scale = Mathf.Lerp(0f, 0.3f, pec * 1.2f);
                if (pec > 0.5f)
                    alpha = Mathf.Lerp(1f, 0f, (pec - 0.5f) * 2);
                UpdateSpriteRender(sp, scale, alpha, pec);
            }
        }
        void UpdateSpriteRender(SpriteRenderer sp, float scale, float alpha, float pec)
        {
            Vector3 scaleVec = sp.transform.localScale;
            scaleVec.x = scale;
            scaleVec.y = scale;
            sp.transform.localScale = scaleVec;

            Vector3 posVec = sp.transform.localPosition;
            posVec.x = startPos.x;
            // The random offset's y goes to local z, so ripples scatter on the horizontal plane.
            posVec.z = startPos.y;
            sp.transform.localPosition = posVec;

            Color c = sp.color;
            c.a = alpha;
            sp.color = c;
        }
    }
}
