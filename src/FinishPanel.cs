/*
 * Runs the end-of-match results screen for both single-player levels and two-player matches.
 * EventOnFinished is the entry point: it stops audio, fills in names, role models, result text,
 * rewards and the session score, and then starts timed coroutines for the score animation, the
 * rate prompt, the screenshot and the ad banners. Button handlers return early while isEnd is set,
 * and most of them leave by setting UIManager.showPanel and starting BackToMain. Network match and
 * rematch replies reach OnResponse through handlers added in OnEnable and removed in OnDisable. A
 * failed match only sets isCall, and Update shows the resulting dialog on its next frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using com.vector;
using com.vector.NetworkData;

public class FinishPanel : BasePanel
{
    public GameObject p1;
    public GameObject p2;

    public GameObject p1RoleParent;
    public GameObject p2RoleParent;
    public GameObject p1EarnGo;
    public GameObject p2EarnGo;
    public GameObject celebrateGO;

    public GameObject nextBtn;
    public GameObject redNoticeImg;

    public Text lastWord;
    public Text p1Earn;
    public Text p1Name;
    public Text p2Name;

    public GoldGrow goldGrow;
    public GameObject shareGO;

    public GameObject finishGuideGO;
    public Business business;

    public GameObject giftGO;

    public GameObject ratePanel;

    public Text m_pTXP2StatusTitle;
    public Image m_pIMP2StatusBg;

    public Text m_pTXP1WinCount;
    public Text m_pTXP2WinCount;

    public Animator m_pAMScoreAnimator;

    public Text m_pTXRematchTitle;
    public Image m_pIMRematchIcon;
    public Image m_pIMRematchBg;
    public Sprite m_pSPBtnOnline;
    public Sprite m_pSPBtnOffline;

    public Text m_pTXNewMatchTitle;

    MazeGame game;

    KeyBoardListener kbl;
    NetWorkManager m_pNetworkMgr;

    GameObject selfEmoji;
    GameObject p2Emoji;
    /// <summary>
    /// Seconds left before the emoji starts its exit animation. Update keeps counting it down past
    /// zero and destroys the emoji at -1.
    /// </summary>
    float selfEmojiKeptT = 0;
    float p2EmojiKeptT = 0;

    Texture2D shareTex;

    MetaInstance metaInstance;

    /// <summary>
    /// Set by OnResponse when a match fails, and cleared by Update the first time it reads it.
    /// </summary>
    bool isCall;

    /// <summary>
    /// The switch animation only plays when game was cached by an earlier EventOnFinished or
    /// OnDisable: state 0 on a win, state 2 otherwise.
    /// </summary>
    void OnEnable()
    {
        isEnd = false;
        if (game != null)
        {
            if (game.selfRole.isWin)
            {
                PlaySwitchAnim(0, true);
            }
            else
            {
                PlaySwitchAnim(2, true);
            }
        }
        LocalizationLabel();
        kbl = FindObjectOfType<KeyBoardListener>();
        // The device back key behaves like the Home button while the panel is shown. OnDisable
        // clears it again.
        kbl.onBackKeyEvent = OnHome;

        m_pNetworkMgr = FindObjectOfType<NetWorkManager>();
        if (m_pNetworkMgr != null)
        {
            // The same handler takes both responses. Each += here is paired with a -= in
            // OnDisable, so enabling the panel repeatedly does not stack handlers.
            m_pNetworkMgr.onResponse += OnResponse;
            m_pNetworkMgr.onLANSResponse += OnResponse;
        }

        if (goldGrow != null)
        {
            goldGrow.SetNumber(GameUser.Instance().gold, true,0.3f);
            goldGrow.gameObject.SetActive(true);
            goldGrow.EventShowAdd(OnClickCoins);
        }
    }

    void OnDisable()
    {
        base.OnDisable();
        kbl.onBackKeyEvent = null;
        if (m_pNetworkMgr != null)
        {
            m_pNetworkMgr.onResponse -= OnResponse;
            m_pNetworkMgr.onLANSResponse -= OnResponse;
        }
        if (metaInstance != null)
        {
            metaInstance.mCallBack -= InvokeMetaCallback;
            metaInstance = null;
        }

        // The gold counter is refreshed on the way out. In single player it is hidden, which needs
        // game, so game is looked up if it was never cached.
        if (goldGrow != null)
        {
            goldGrow.SetNumber(GameUser.Instance().gold, true, 0.3f);
            if (game == null)
            {
                game = FindObjectOfType<MazeGame>();
            }
            if (game.isSinglePlayer)
            {
                goldGrow.gameObject.SetActive(false);
            }
            goldGrow.EventHideAdd();
        }
    }

    /// <summary>
    /// The RawImage reference is cleared first so the share image never points at a destroyed
    /// texture.
    /// </summary>
    void OnDestroy()
    {
        if (shareTex != null)
        {
            shareGO.GetComponentInChildren<RawImage>(true).texture = null;
            DestroyObject(shareTex);
            shareTex = null;
        }
    }

    /// <summary>
    /// Emoji timing runs on unscaled time, so it keeps going even if Time.timeScale is zero. With a
    /// 2.4 s lifetime, the exit state starts 2.4 s after the emoji appears and the object is
    /// destroyed 1 s later.
    /// </summary>
    new void Update()
    {
        base.Update();
        if (selfEmoji != null)
        {
            selfEmojiKeptT -= Time.unscaledDeltaTime;
            if (selfEmojiKeptT <= 0)
            {
                selfEmoji.GetComponent<Animator>().SetInteger("AnimState", 1);
                if (selfEmojiKeptT <= -1)
                {
                    DestroyObject(selfEmoji);
                    selfEmoji = null;
                }
            }
        }
        if (p2Emoji != null)
        {
            p2EmojiKeptT -= Time.unscaledDeltaTime;
            if (p2EmojiKeptT <= 0)
            {
                p2Emoji.GetComponent<Animator>().SetInteger("AnimState", 1);
                if (p2EmojiKeptT <= -1)
                {
                    DestroyObject(p2Emoji);
                    p2Emoji = null;
                }
            }
        }
        // The "player left" dialog only appears if this side was waiting on a rematch
        // (WaitPlayer.instance exists). It is not stored in m_pNoticeDialog, so the
        // EventHideAllDialog call right after does not remove it.
        if (isCall)
        {
            isCall = false;
            EventPlayerStatusChanged(false);
            if (WaitPlayer.instance != null)
            {
                DialogPanel.ShowDialog(gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtPlayerLeft", "The player has left."), (response) => { }, true, false);
            }
            EventHideAllDialog();
        }
    }

    /// <summary>
    /// Called when a round ends. It records the result, updates the user's gold and win or loss
    /// counts, and saves them once near the end.
    /// </summary>
    public void EventOnFinished()
    {
        if (game == null)
        {
            game = FindObjectOfType<MazeGame>();
        }
        game.gamePanel.OnFinished();
        FmodAudioSystem.StopEffect();
        FmodAudioSystem.StopMusic();
        // In guide mode the panel itself stays hidden: only the guide overlay is shown, the user
        // is marked as no longer new, and the method returns before any result handling.
        if (NetWorkManager.IsGameGuide)
        {
            finishGuideGO.SetActive(true);
            GameUser.Instance().newGuy = false;
            GameUser.Save();
            return;
        }
        gameObject.SetActive(true);
        shareGO.SetActive(false);
        GameUser user = GameUser.Instance();

        if (game.isSinglePlayer)
        {
            // Next is hidden after a loss or on the last level. For example, with 30 levels it is
            // hidden when levelIndex is 29.
            if (!game.selfRole.isWin || MazeGame.levelIndex >= LevelRes.levels.Count - 1)
            {
                nextBtn.SetActive(false);
            }
            EventAddRole(p1RoleParent, game.selfRole.rolePath, game.selfRole.isWin);
            p1Name.text = user.name;
        }
        else
        {
            goldGrow.SetNumber(user.gold, true, 0.3f);

            StartCoroutine(IEShowScoreAudio());

            // Against a bot the opponent is first shown as online, and IEShowP2Leve marks it as
            // left 10 s later.
            if (NetWorkManager.IsGameBot)
            {
                EventPlayerStatusChanged(true);
                StartCoroutine("IEShowP2Leve");
            }
            else
            {
                EventPlayerStatusChanged(NetWorkManager.IsP2Connected);
            }

            m_pTXNewMatchTitle.text = Localization.getLocalString("txtNewMatch", "New match");
            m_pTXRematchTitle.text = Localization.getLocalString("txtMatchAgain", "Rematch");
            // Centres the icon-and-text pair on the rematch button. For a text width of 100,
            // offsetX = (53 + 100 + 20) / 2 = 86.5, the icon goes to -86.5 and the text to -86.5 +
            // 73 = -13.5.
            float spaceX = 20;
            float iconW = 53;
            float textW = m_pTXRematchTitle.preferredWidth;
            float offsetX = (iconW + textW + spaceX) / 2;
            m_pIMRematchIcon.rectTransform.localPosition = new Vector2(-offsetX, m_pIMRematchIcon.rectTransform.localPosition.y);
            m_pTXRematchTitle.rectTransform.localPosition = new Vector2(-offsetX + iconW + spaceX, m_pTXRematchTitle.rectTransform.localPosition.y);

            // Shows the same 30 that is added to gold on a non-local win below.
            p1Earn.text = "30";
            p1EarnGo.SetActive(game.selfRole.isWin);
            p1Name.text = game.selfRole.playerName;
            p2Name.text = game.p2Role.playerName;
            EventAddRole(p1RoleParent, game.selfRole.rolePath, game.selfRole.isWin);
            EventAddRole(p2RoleParent, game.p2Role.rolePath, game.p2Role.isWin);
            if (game.selfRole.isWin)
            {
                lastWord.text = Localization.getLocalString("txtWin", "You Win");
                // The session tallies count every game, local ones included. Gold, win counts and
                // achievements change only for non-local games.
                NetWorkManager.m_iP1WinCount++;
                if (!NetWorkManager.IsGameLocal)
                {
                    user.gold += 30;
                    user.winCount++;
                    AchieveSystem.WriteAchieve(AchieveSystem.FstWon);
                    // These thresholds are checked on every win, so once a count passes 10, 50 or
                    // 100, that achievement is written again after each later win.
                    if (user.winCount >= 10)
                    {
                        AchieveSystem.WriteAchieve(AchieveSystem.TenCup);
                    }
                    if (user.winCount >= 50)
                    {
                        AchieveSystem.WriteAchieve(AchieveSystem.FiftyCup);
                    }
                    if (user.winCount >= 100)
                    {
                        AchieveSystem.WriteAchieve(AchieveSystem.HundredCup);
                    }
                    GoldFly.ShowGoldFly(game.director.uiCamera, p1EarnGo.gameObject, 10, new Vector2(60, 60), 1.5f, false);
                }
                Business.stayShare = true;

                FmodAudioSystem.PlayOneShot("event:/UI/win 胜利");
            }
            else if (game.p2Role.isWin)
            {
                lastWord.text = Localization.getLocalString("txtLose", "You Lose");
                NetWorkManager.m_iP2WinCount++;
                if (!NetWorkManager.IsGameLocal)
                {
                    user.lostCount++;
                }
                Business.stayShare = false;
                p1EarnGo.SetActive(false);
                celebrateGO.SetActive(false);

                FmodAudioSystem.PlayOneShot("event:/UI/loss 失败");
            }
            else
            {
                lastWord.text = Localization.getLocalString("txtDraw", "Draw");
                p1EarnGo.SetActive(false);
                // In a draw neither model got the winner scale. Copying the scale keeps both
                // models the same size.
                RectTransform p1rt = p1RoleParent.GetComponent<RectTransform>();
                RectTransform p2rt = p2RoleParent.GetComponent<RectTransform>();
                p2rt.localScale = p1rt.localScale;
                Business.stayShare = false;
                celebrateGO.SetActive(false);

                FmodAudioSystem.PlayOneShot("event:/UI/draw 打平");
            }
            EventUpdateScore();

            // Local and guide games never show earnings, whatever the result branch set above.
            if (NetWorkManager.IsGameLocal || NetWorkManager.IsGameGuide)
            {
                p1EarnGo.SetActive(false);
            }
            if (NetWorkManager.IsGameGuide)
            {
                user.newGuy = false;
            }
            //Leader board
            game.pvpManage.SubmitLeaderboard((uint)user.winCount);
            business.UpdateBusiness();

        }
        if (goldGrow != null)
        {
            goldGrow.SetNumber(user.gold, false, 0.3f + 2);
        }
        // celebrateGO is only switched off on a loss or a draw in the two-player branch, so
        // fireworks play on online wins and in every single-player result.
        if (celebrateGO.activeSelf)
        {
            FmodAudioSystem.PlayOneShot("event:/UI/fireworks 烟花");
        }
        // This one save covers every gold and count change made above.
        GameUser.Save();

        if (redNoticeImg != null)
        {
            if (RoleSelectPanel.CheckShopRequest())
            {
                redNoticeImg.SetActive(true);
            }
            else
            {
                redNoticeImg.SetActive(false);
            }
        }

        // These coroutines are started by their method name as a string, so renaming a coroutine
        // stops it from starting without any compile error.
        StartCoroutine("IEShowRate");
        StartCoroutine("CaptureScreenshot");

        // Banner position 1 is requested now, and position 2 follows in FinishToAds after the
        // switch animation.
        if (!InitScript.isRemoveAds)
        {
            if (game.isSinglePlayer)
            {
                MetaUnity.invokeMeta((int)MetaUnity.META_BUSINESS_TYPE.META_AD_BANNER, "{\"page\":\"single\",\"position\":\"1\",\"gapEnable\":\"true\"}");
            }
            else
            {
                MetaUnity.invokeMeta((int)MetaUnity.META_BUSINESS_TYPE.META_AD_BANNER, "{\"page\":\"online\",\"position\":\"1\",\"gapEnable\":\"true\"}");
            }
            StartCoroutine("FinishToAds");
        }
    }

    /// <summary>
    /// Instantiates the role prefab under "prefabs/roles/" plus rolePath as a standing display
    /// model. Its MazeRole is disabled so gameplay logic does not run on it.
    /// </summary>
    GameObject EventAddRole(GameObject parent, string rolePath, bool isWinner = false)
    {
        GameObject role = Instantiate(Resources.Load(string.Format("{0}{1}", "prefabs/roles/", rolePath))) as GameObject;
        MazeRole mazeRole = role.GetComponent<MazeRole>();
        mazeRole.enabled = false;
        mazeRole.PlayAnim(MazeRole.STATUS_STAND);
        role.transform.parent = parent.transform;
        // Scale is set on the parent, not the role, so the winner's slot is drawn at 420 and the
        // other slot at 360. The winner also receives the maze target object.
        if (isWinner)
        {
            parent.transform.localScale = new Vector3(420f, 420f, 420f);
            game.mazeWay.target.ChangeParent(mazeRole.gameObject, Vector3.zero);
        }
        else
        {
            parent.transform.localScale = new Vector3(360f, 360f, 360f);
        }
        role.transform.localPosition = Vector3.zero;
        role.transform.localEulerAngles = Vector3.zero;
        role.transform.localScale = Vector3.one;

        // Every child transform is moved to the UI layer so the whole model renders alongside the
        // panel rather than only its root.
        Transform[] ts = role.GetComponentsInChildren<Transform>();
        for (int i = 0; i < ts.Length; ++i)
        {
            ts[i].gameObject.layer = LayerMask.NameToLayer("UI");
        }
        return role;
    }

    /// <summary>
    /// Restyles the opponent status label and swaps the rematch button sprite between its online
    /// and offline looks.
    /// </summary>
    public void EventPlayerStatusChanged(bool isOnline)
    {
        if (isOnline)
        {
            m_pTXP2StatusTitle.text = Localization.getLocalString("txtOnline", "Online");
            m_pTXP2StatusTitle.color = new Color32(255, 255, 255, 255);
            m_pIMP2StatusBg.color = new Color32(24, 163, 19, 255);
            m_pIMRematchBg.sprite = m_pSPBtnOnline;
        }
        else
        {
            m_pTXP2StatusTitle.text = Localization.getLocalString("txtLeft", "Left");
            m_pTXP2StatusTitle.color = new Color32(156, 156, 156, 255);
            m_pIMP2StatusBg.color = new Color32(87, 87, 87, 255);
            m_pIMRematchBg.sprite = m_pSPBtnOffline;
        }
    }

    /// <summary>
    /// Writes the session tallies kept in NetWorkManager, then starts the delayed score animation.
    /// </summary>
    public void EventUpdateScore()
    {
        m_pTXP1WinCount.text = string.Format("{0}", NetWorkManager.m_iP1WinCount);
        m_pTXP2WinCount.text = string.Format("{0}", NetWorkManager.m_iP2WinCount);

        StartCoroutine(IEShowScore());
    }

    /// <summary>
    /// Waits 1.8 s after a win and 1.1 s otherwise. AnimState becomes 1 for a local win and 2 for
    /// an opponent win. A draw leaves the animator unchanged.
    /// </summary>
    IEnumerator IEShowScore()
    {
        float waitTime = 1.1f;
        if (game != null)
        {
            if (game.selfRole.isWin)
            {
                waitTime = 1.8f;
            }
        }
        yield return new WaitForSecondsRealtime(waitTime);

        if (game.selfRole.isWin || game.p2Role.isWin)
        {
            m_pAMScoreAnimator.SetInteger("AnimState", game.selfRole.isWin ? 1 : 2);
        }

        Debug.Log("----------UI_SFX_SCOREPOP");
    }

    /// <summary>
    /// Uses the same conditions as IEShowScore with waits exactly 1 s longer (2.8 s or 2.1 s), so
    /// the sound follows the score animation and is silent on a draw.
    /// </summary>
    IEnumerator IEShowScoreAudio()
    {
        float waitTime = 2.1f;
        if (game != null)
        {
            if (game.selfRole.isWin)
            {
                waitTime = 2.8f;
            }
        }
        yield return new WaitForSecondsRealtime(waitTime);

        if (game.selfRole.isWin || game.p2Role.isWin)
        {
            FmodAudioSystem.PlayOneShot("event:/比分");
        }
    }

    /// <summary>
    /// Removes any challenge or notice dialog created by this panel, and any waiting indicators.
    /// </summary>
    public void EventHideAllDialog()
    {
        if (m_pChallengeDialog != null)
        {
            DestroyObject(m_pChallengeDialog.gameObject);
        }
        if (m_pNoticeDialog != null)
        {
            DestroyObject(m_pNoticeDialog.gameObject);
        }
        WaitingPanel.HideWaiting();
        WaitPlayer.Hide();
    }

    DialogPanel m_pChallengeDialog;
    DialogPanel m_pNoticeDialog;

    /// <summary>
    /// If the opponent is still connected, this shows a waiting popup that can be cancelled through
    /// OnCancelChallenge and sends a REMATCH request. Otherwise it only shows the "player left"
    /// notice.
    /// </summary>
    public void OnRematch()
    {
        if (isEnd)
        {
            return;
        }
        if (NetWorkManager.IsP2Connected)
        {
            WaitPlayer.ShowWaitPlayer(gameObject, OnCancelChallenge);
            MazeEvent me = new MazeEvent();
            me.type = MazeEventType.REMATCH;
            me.extraBool = true;
            m_pNetworkMgr.SendNetMessage(me);
        }
        else
        {
            EventHideAllDialog();
            m_pNoticeDialog = DialogPanel.ShowDialog(gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtPlayerLeft", "The player has left."), (response) => { return; }, true, false);
        }
    }

    /// <summary>
    /// Keeps a panel already chosen in UIManager.showPanel and falls back to the matching panel
    /// only when none is set.
    /// </summary>
    public void OnNewMatch()
    {
        if (isEnd)
        {
            return;
        }
        if (String.IsNullOrEmpty(UIManager.showPanel))
        {
            UIManager.showPanel = "matchingPanel";
        }
        StartCoroutine("BackToMain");
    }
    public void OnRestart()
    {
        if (isEnd)
        {
            return;
        }

        // The upper bound of the integer Random.Range is exclusive, so with 40 levels this picks a
        // level from 25 to 39.
        MazeGame.levelIndex = UnityEngine.Random.Range(25, LevelRes.levels.Count);
        MazeGame.themeIndex = GameUser.Instance().CurBuildTheme;

        NextScene("MazeGameSingle");
    }

    public void OnNext()
    {
        if (isEnd)
        {
            return;
        }
        // Wraps past the last level back to 0.
        MazeGame.levelIndex++;
        if (MazeGame.levelIndex >= LevelRes.levels.Count)
        {
            MazeGame.levelIndex = 0;
        }
        MazeGame.themeIndex = GameUser.Instance().CurBuildTheme;

        NextScene("MazeGameSingle");
    }

    public void OnHome()
    {
        if (isEnd)
        {
            return;
        }
        UIManager.showPanel = "mainPanel";
        StartCoroutine("BackToMain");
    }

    public void OnRank()
    {
        if (isEnd)
        {
            return;
        }
        UIManager.showPanel = "leaderboardPanel";
        StartCoroutine("BackToMain");
    }

    public void OnRoleSelect()
    {
        if (isEnd)
        {
            return;
        }
        RoleSelectPanel.choiceItemIndex = 1;
        UIManager.showPanel = "roleSelectPanel";
        StartCoroutine("BackToMain");
    }
    /// <summary>
    /// Takes the same path as OnRoleSelect except for choiceItemIndex, which is 0 here instead of
    /// 1.
    /// </summary>
    public void OnClickCoins()
    {
        if (isEnd)
        {
            return;
        }
        RoleSelectPanel.choiceItemIndex = 0;
        UIManager.showPanel = "roleSelectPanel";
        StartCoroutine("BackToMain");
    }

    /// <summary>
    /// Does nothing until CaptureScreenshot has produced shareTex. The texture is written to
    /// share.png, and its path is passed to the native call together with the localized text and
    /// link.
    /// </summary>
    public void OnShare()
    {
        if (isEnd)
        {
            return;
        }
        if (shareTex == null)
        {
            return;
        }

        string filePath = utils.GetWritablePath() + "/share.png";
        utils.SaveTexture(filePath, shareTex);
        string url = VectorNative.invokeNative(128, "{\"key\":\"share_link\"}");
        // A null or empty link from the native call is replaced with the built-in default.
        if (url == null || url.Length == 0)
        {
            url = " http://www.game.example";
        }
        VectorNative.invokeNative(107, "{    \"text\": \"" + Localization.getLocalString("txtShareContent", "") + url + "\",    \"imgPath\": \"" + filePath + "\"}");
    }

    public void OnRate()
    {
        if (isEnd)
        {
            return;
        }
        // Clears stayShare and refreshes the business state before the native call.
        Business.stayShare = false;

        business.UpdateCheckTime();
        business.UpdateBusiness(true);

        VectorNative.invokeNative(106, "");
    }

    public void OnHundredBuyRole()
    {
        if (isEnd)
        {
            return;
        }

        UIManager.showPanel = "roleSelectPanel";
        // The role index passed to the role select panel is one more than the value CheckShopRoles
        // returns.
        int shopRole = business.CheckShopRoles();
        shopRole++;
        RoleSelectPanel.roleForceIndex = shopRole;
        RoleSelectPanel.choiceItemIndex = 1;

        StartCoroutine("BackToMain");
    }

    public void OnVideo()
    {
        if (isEnd)
        {
            return;
        }
        // The callback is added only once, and OnDisable removes it, so repeated taps do not grant
        // the reward more than once per ad result.
        if (metaInstance == null)
        {
            metaInstance = FindObjectOfType<MetaInstance>();
            metaInstance.mCallBack += InvokeMetaCallback;
        }
        MetaUnity.invokeMeta((int)MetaUnity.META_BUSINESS_TYPE.META_VIDEO_AD_AWARD, "{\"page\":\"main\",\"entry\":\"\"}");
    }

    public void OnGift()
    {
        if (isEnd)
        {
            return;
        }
        business.UpdateCheckTime();
        GiftPanel.CreateGiftPanel(giftGO);
    }

    /// <summary>
    /// A successful MATCH loads the online scene. A failed MATCH is deferred to Update through
    /// isCall.
    /// </summary>
    public void OnResponse(NetWorkManager.ResponseType type, bool successful)
    {
        if (type == NetWorkManager.ResponseType.MATCH)
        {
            if (successful)
            {
                LoadingPanel.NextScene("MazeGameOnline");
            }
            else
            {
                isCall = true;
            }
        }
        else if (type == NetWorkManager.ResponseType.REMATCH)
        {
            if (successful)
            {
                // If this side has already asked for a rematch, both sides now agree, so the
                // rematch starts right away without asking.
                if (WaitPlayer.instance != null)//本端也发起了rematch
                {
                    WaitingPanel.ShowWaiting(gameObject);
                    m_pNetworkMgr.EventMatchAgain();
                }
                else
                {
                    EventHideAllDialog();
                    // Asks the local player about the opponent's rematch request. Agreeing sends a
                    // positive REMATCH and starts the match. Refusing sends a negative one. The
                    // stored reference is cleared in either case.
                    m_pChallengeDialog = DialogPanel.ShowDialog(gameObject, DialogPanel.Mode.Choose, string.Format("<color=#564aad>{0}</color> {1}", game.p2Role.playerName, Localization.getLocalString("txtChallengeYou", "wants to challenge you again.")), (response) =>
                    {
                        if (response == DialogPanel.Response.Agree)
                        {
                            m_pChallengeDialog = null;
                            WaitingPanel.ShowWaiting(gameObject);
                            MazeEvent me = new MazeEvent();
                            me.type = MazeEventType.REMATCH;
                            me.extraBool = true;
                            m_pNetworkMgr.SendNetMessage(me);
                            m_pNetworkMgr.EventMatchAgain();
                        }
                        else if (response == DialogPanel.Response.Refuse)
                        {
                            m_pChallengeDialog = null;
                            MazeEvent me = new MazeEvent();
                            me.type = MazeEventType.REMATCH;
                            me.extraBool = false;
                            m_pNetworkMgr.SendNetMessage(me);
                        }
                    }, true, false);
                }
            }
            else
            {
                // A failed REMATCH response means the other side refused or cancelled, so only a
                // notice is shown.
                EventHideAllDialog();
                m_pNoticeDialog = DialogPanel.ShowDialog(gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtRefused", "Refused!"), (response) => { return; }, true, false);
            }
        }
    }

    /// <summary>
    /// Tells the opponent this side has withdrawn, with the same negative REMATCH message the
    /// refuse button sends.
    /// </summary>
    public void OnCancelChallenge()
    {
        MazeEvent me = new MazeEvent();
        me.type = MazeEventType.REMATCH;
        me.extraBool = false;
        m_pNetworkMgr.SendNetMessage(me);
    }

    IEnumerator IEShowRate()
    {
        yield return new WaitForSecondsRealtime(3.0f);
        // Only online wins count, and not when the next panel is the friends or wifi panel. The
        // stored win counter goes up before the native value is read.
        if (!game.isSinglePlayer && UIManager.showPanel != "friendsPanel" && UIManager.showPanel != "wifiPanel" && game.selfRole.isWin)
        {
            int winTimes = int.Parse(Storage.ReadConfig("winTimes", "0"));
            winTimes++;
            Storage.WriteConfig("winTimes", string.Format("{0}", winTimes));
            try
            {
                int showRate = int.Parse(VectorNative.invokeNative(128, "{\"key\":\"rate_times\"}"));
                // The rate panel opens only when the stored win count exactly equals the natively
                // configured number and hasRate is not "true". A parse failure is swallowed, so no
                // panel is shown.
                ratePanel.SetActive(showRate == winTimes && !Storage.ReadConfig("hasRate", "false").Equals("true"));
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Holds isEnd for the whole capture so buttons are ignored. The winner's model starts its win
    /// pose 0.54 s in, before the frame is captured.
    /// </summary>
    IEnumerator CaptureScreenshot()
    {
        isEnd = true;

        yield return new WaitForSecondsRealtime(0.54f);

        if (game.selfRole.isWin)
        {
            p1RoleParent.GetComponentInChildren<MazeRole>().PlayAnim(MazeRole.STATUS_WIN);
        }
        else if (game.p2Role != null && game.p2Role.isWin)
        {
            p2RoleParent.GetComponentInChildren<MazeRole>().PlayAnim(MazeRole.STATUS_WIN);
        }

        string filePath = utils.GetWritablePath() + "/share.png";

        List<Camera> cams = new List<Camera>();
        cams.Add(game.director.mianCamera);
        cams.Add(game.director.uiCamera);
        // Both branches delete any old share.png and capture the main and UI cameras at full
        // screen. Desktop builds also create the writable folder first.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            ShowShareImage(utils.CaptureScreenshot(cams, new Rect(0, 0, Screen.width, Screen.height)), "", 1);
        }
        else
        {
            if (!Directory.Exists(utils.GetWritablePath()))
            {
                Directory.CreateDirectory(utils.GetWritablePath());
            }
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            ShowShareImage(utils.CaptureScreenshot(cams, new Rect(0, 0, Screen.width, Screen.height)), "", 1);
        }
        
        isEnd = false;

        // For online games this runs after the capture: it checks achievements on the parent
        // object and updates the gold counter with a 2.3 value.
        if (!game.isSinglePlayer)
        {
            AchieveSystem.CheckFinishPanel(gameObject.transform.parent.gameObject);
            goldGrow.SetNumber(GameUser.Instance().gold, false, 2.3f);
        }
    }

    IEnumerator FinishToAds()
    {
        // The short first wait lets the switch animator enter its new state, so the length read
        // next belongs to that state.
        yield return new WaitForSecondsRealtime(0.1f);
        yield return new WaitForSecondsRealtime(switchAnim.GetCurrentAnimatorStateInfo(0).length);
        if (game.isSinglePlayer)
        {
            MetaUnity.invokeMeta((int)MetaUnity.META_BUSINESS_TYPE.META_AD_BANNER, "{\"page\":\"single\",\"position\":\"2\",\"gapEnable\":\"true\"}");
        }
        else
        {
            MetaUnity.invokeMeta((int)MetaUnity.META_BUSINESS_TYPE.META_AD_BANNER, "{\"page\":\"online\",\"position\":\"2\",\"gapEnable\":\"true\"}");
        }

    }

    /// <summary>
    /// Sets isEnd before the 0.1 s delay so no other button can start a second scene change.
    /// </summary>
    IEnumerator BackToMain()
    {
        if (!game.isSinglePlayer)
        {
            game.pvpManage.LeaveGame();
        }
        isEnd = true;
        yield return new WaitForSecondsRealtime(0.1f);
        NextScene("MazeGame");
    }

    /// <summary>
    /// In bot games the opponent is always reported as gone 10 s after the result, the same way a
    /// failed match is.
    /// </summary>
    IEnumerator IEShowP2Leve()
    {
        yield return new WaitForSecondsRealtime(10);
        NetWorkManager.IsP2Connected = false;
        OnResponse(NetWorkManager.ResponseType.MATCH, false);
    }

    /// <summary>
    /// shareTex is kept even after a loss, so OnShare still works. The preview is only shown after
    /// a win. Its position is the negated screen point of the player-one slot, moved down 100. For
    /// a screen point of (300, 500) it lands at (-300, -600).
    /// </summary>
    void ShowShareImage(Texture2D img, string imgUrl, ulong backIndex)
    {
        shareTex = img;
        if (img != null && game.selfRole.isWin)
        {
            shareGO.SetActive(true);
            shareGO.GetComponentInChildren<RawImage>().texture = img;
            shareGO.GetComponentInChildren<RawImage>().SetNativeSize();
            Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, p1RoleParent.transform.position);
            (shareGO.GetComponentInChildren<RawImage>().transform as RectTransform).anchoredPosition = new Vector2(-screenPos.x, -screenPos.y - 100);
        }
    }

    /// <summary>
    /// A new emoji replaces the player's current one. It sits 224 units up if that player won and
    /// 180 if not, at x 50 and z -300, and lives 2.4 s before the Update countdown removes it.
    /// </summary>
    public void publicEmoji(bool isSelf, string emojiPath)
    {
        if (game == null)
        {
            game = FindObjectOfType<MazeGame>();
        }
        if (isSelf)
        {
            if (selfEmoji != null)
            {
                DestroyObject(selfEmoji);
            }
            selfEmoji = (GameObject)Instantiate(Resources.Load(emojiPath));
            selfEmoji.transform.SetParent(p1.transform, false);
            selfEmoji.GetComponent<RectTransform>().position = Vector3.zero;
            Vector3 pos = Vector3.zero;
            if (game.selfRole.isWin)
            {
                pos.y += 112 * 2;
            }
            else
            {
                pos.y += 90 * 2;
            }
            pos.x = 25 * 2;
            pos.z = -150 * 2;
            selfEmoji.GetComponent<RectTransform>().anchoredPosition = pos;
            selfEmojiKeptT = 2.4f;
        }
        else
        {
            if (p2Emoji != null)
            {
                DestroyObject(p2Emoji);
            }
            p2Emoji = (GameObject)Instantiate(Resources.Load(emojiPath));
            p2Emoji.transform.SetParent(p2.transform, false);
            p2Emoji.GetComponent<RectTransform>().position = Vector3.zero;
            Vector3 pos = Vector3.zero;
            if (game.p2Role.isWin)
            {
                pos.y += 112 * 2;
            }
            else
            {
                pos.y += 90 * 2;
            }
            pos.x = 25 * 2;
            pos.z = -150 * 2;
            p2Emoji.GetComponent<RectTransform>().anchoredPosition = pos;
            p2EmojiKeptT = 2.4f;
        }
    }

    public void PlayBusiness(string musicEvent)
    {
        if (business != null)
        {
            business.PlayBusiness(musicEvent);
        }
    }

    /// <summary>
    /// Only a video-ad reward reported as "true" is acted on. It adds 20 gold, saves at once, and
    /// refreshes the business state and the gold display.
    /// </summary>
    internal void InvokeMetaCallback(int type, String msg)
    {
        if (type == (int)MetaUnity.META_BUSINESS_TYPE.META_VIDEO_AD_AWARD && msg == "true")
        {
            business.UpdateCheckTime();
            business.UpdateBusiness(true);
            GameUser user = GameUser.Instance();
            user.gold += 20;
            GameUser.Save();
            GoldFly.ShowGoldFly(game.director.uiCamera, business.gameObject, 10, new Vector2(60, 60), 0, false);
            goldGrow.SetNumber(user.gold, false, 0.3f);
        }
    }
}
