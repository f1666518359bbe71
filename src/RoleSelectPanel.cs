/*
 * Runs a shop panel with four tabs: coins, roles, emoji and build themes. The role and build tabs
 * show 3D MazeRole models in a diagonal carousel. EventUpdateShop switches tabs and loads a
 * carousel's models the first time that tab opens. After that, a ScrollTrigger feeds drag offsets
 * to OnRoleScrollTo or OnBuildScrollTo, which track the focused index, toggle the unlock and
 * select buttons, and call ResetPosition. Gold checks and the native payment bridge both end in
 * EffectUnlock, which grants the item to GameUser. In both carousels list index 0 is a random
 * entry, and list index i maps to catalogue entry i - 1.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class RoleSelectPanel : BasePanel
{
    /// <summary>
    /// Spacing between carousel items in scroll units, passed to each ScrollTrigger, so a scroll
    /// offset of -n * unit focuses list index n.
    /// </summary>
    public const float unit = 180;
    /// <summary>
    /// Static, so the focused role survives the panel being disabled and re-enabled; -1 means the
    /// index is derived from GameUser.curUseRole instead. OnDestroy resets it.
    /// </summary>
    public static int roleForceIndex = -1;
    /// <summary>
    /// Static focused build index, same rules as roleForceIndex; -1 means it is derived from
    /// GameUser.curBuildTheme.
    /// </summary>
    public static int buildForceIndex = -1;

    /// <summary>
    /// Tab ids; each value is both a possible choiceItemIndex and the index into selectBtns and
    /// selectTops.
    /// </summary>
    public const int COIN_ITEM = 0;
    public const int ROLE_ITEM = 1;
    public const int EMOJI_ITEM = 2;
    public const int BUILD_ITEM = 3;

    /// <summary>
    /// Current tab, static so reopening the panel returns to the last tab; defaults to COIN_ITEM
    /// (0) and OnDestroy sets it back.
    /// </summary>
    public static int choiceItemIndex;
    public Image[] roleImg;

    public GameObject m_pObjCoinSelect;

    public GameObject emojiSelectGO;
    public GameObject roleBuildSelectGO;
    public GameObject roleSelectGO;
    public GameObject buildSelectGO;
    public GameObject[] selectBtns, selectTops;

    public Text keepNum, name;
    public GameObject selectArrow, selectBtn;
    public GameObject coinUnlock ,moneyUnlock;
    public Text goldNumUnlock,moneyNumUnlock;

    public EffectStar effectStar;
    public Transform roleContain;
    public Transform buildContain;

    UIManager um;
    VectorNativeInstance vnInstance;
    /// <summary>
    /// Filled lazily by EventLoadRoles: element 0 is the random-role model, element i matches
    /// RolesRes.roles[i - 1].
    /// </summary>
    List<MazeRole> roles = new List<MazeRole>();
    /// <summary>
    /// Filled lazily by LoadBuilds: element 0 is the random theme, element i matches
    /// GameRes.BuilderSellOrder[i - 1].
    /// </summary>
    List<MazeRole> builds = new List<MazeRole>();
    /// <summary>
    /// Reassigned by EventUpdateShop to the trigger inside whichever carousel tab is open.
    /// </summary>
    ScrollTrigger scrollTrigger;

    /// <summary>
    /// Base local scale of every model; ResetPosition returns non-focused models to it and grows
    /// the focused one up to 1.8 times.
    /// </summary>
    Vector3 scale = new Vector3(300, 300f, 300f);
    /// <summary>
    /// List indices of the focused role and theme, kept current by the scroll and focus callbacks
    /// and read by the buy and select handlers.
    /// </summary>
    int curRoleIndex;
    int curBuildIndex;

    /// <summary>
    /// Hooks the back key and the gold counter's add shortcut, then redraws whichever tab
    /// choiceItemIndex names.
    /// </summary>
    void OnEnable()
    {
        base.OnEnable();
        um = FindObjectOfType<UIManager>();
        um.kbl.onBackKeyEvent = OnBack;
        EventUpdateShop();
        um.GoldsGrow.EventShowAdd(OnClickCoins);
    }

    /// <summary>
    /// Gold counter shortcut: jumps straight to the coin tab.
    /// </summary>
    void OnClickCoins(){
        if (isEnd)
            return;
        OnChangeChoice (COIN_ITEM);
    }

    /// <summary>
    /// Removes the payment subscription made lazily by OnBuyCoins or OnUnLockMoney and clears
    /// vnInstance, so the next enable subscribes exactly once again.
    /// </summary>
    void OnDisable()
    {
        base.OnDisable();

        if (vnInstance != null) {
            vnInstance.mCallBack -= NativeCallback;
            vnInstance = null;
        }
        um.kbl.onBackKeyEvent = null;
    }

    /// <summary>
    /// Clears the static tab and focus state, so a newly created panel opens on the coin tab and
    /// centres on the user's current role and theme.
    /// </summary>
    void OnDestroy(){
        roleForceIndex = -1;
        buildForceIndex = -1;
        choiceItemIndex = 0;
    }

    void Update()
    {
        base.Update();
        GameUser gu = GameUser.Instance();
        // Totals exclude the random entry at index 0: with 8 roles in RolesRes, roles.Count is 9
        // and the label reads owned/8.
        if (choiceItemIndex == ROLE_ITEM) {
            keepNum.text = string.Format ("{0}/{1}", gu.roles.Count, roles.Count - 1);
        } else if (choiceItemIndex == BUILD_ITEM) {
            keepNum.text = string.Format ("{0}/{1}", gu.buildThemes.Count, builds.Count - 1);
        }
    }

    /// <summary>
    /// Redraws the panel for choiceItemIndex: highlights the active tab, hides every tab body, then
    /// shows and refreshes only the chosen one.
    /// </summary>
    void EventUpdateShop()
    {
        // The active tab shows its top highlight in place of its button; all others show the
        // button.
        for (int i = 0; i < selectBtns.Length; i++) {
            if (i == choiceItemIndex) {
                selectBtns [i].SetActive (false);
                selectTops [i].SetActive (true);
            } else {
                selectBtns [i].SetActive (true);
                selectTops [i].SetActive (false);
            }
        }

        m_pObjCoinSelect.SetActive(false);
        emojiSelectGO.SetActive(false);
        roleBuildSelectGO.SetActive(false);
        roleSelectGO.SetActive (false);
        buildSelectGO.SetActive (false);

        if (choiceItemIndex == COIN_ITEM) {
            m_pObjCoinSelect.SetActive(true);
        } else if (choiceItemIndex == EMOJI_ITEM) {
            emojiSelectGO.SetActive (true);
            EventLoadEmojis ();
        } else if (choiceItemIndex == ROLE_ITEM) {
            roleBuildSelectGO.SetActive(true);
            roleSelectGO.SetActive (true);
            scrollTrigger = roleSelectGO.GetComponentInChildren <ScrollTrigger> ();

            // First visit: the callbacks must be wired before EventLoadRoles, because
            // ScrollTrigger.Init calls them straight away to lay out the models.
            if (roles.Count <= 0) {
                scrollTrigger.onScrollTo = OnRoleScrollTo;
                scrollTrigger.onFocusTo = OnRoleFocusTo;
                EventLoadRoles ();
            } else {
                // Later visits reuse the models and only scroll to the remembered index, or to the
                // role in use when none is remembered.
                if (roleForceIndex != -1) {
                    scrollTrigger.ScrolltoTarget (roleForceIndex);
                } else {
                    roleForceIndex = roles.FindIndex (obj=>obj.rolePath == GameUser.Instance().curUseRole);
                    scrollTrigger.ScrolltoTarget (roleForceIndex);
                }
                UpdateSelect ();
            }
        } else if (choiceItemIndex == BUILD_ITEM) {
            roleBuildSelectGO.SetActive(true);
            buildSelectGO.SetActive (true);
            scrollTrigger = buildSelectGO.GetComponentInChildren <ScrollTrigger> ();

            if (builds.Count <= 0) {
                scrollTrigger.onScrollTo = OnBuildScrollTo;
                scrollTrigger.onFocusTo = OnBuildFocusTo;

                LoadBuilds ();
            } else {
                if (buildForceIndex == -1) {
                    // The random theme (-1) maps to list index 0; otherwise the index is the
                    // theme's position in BuilderSellOrder plus one. With order {4, 2, 7} and
                    // curBuildTheme 2 this gives 2; a theme absent from the order gives IndexOf
                    // -1, hence 0.
                    buildForceIndex = GameUser.Instance().curBuildTheme==-1 ? 0: Array.IndexOf (GameRes.BuilderSellOrder,GameUser.Instance().curBuildTheme)+1;
                }
                scrollTrigger.ScrolltoTarget (buildForceIndex);
                UpdateSelect ();
            }
        }

        //update rolesImg demo
        string headThumbFile = string.Format("{0}{1}", "rolesThumb/", GameUser.Instance().curUseRole);
        // The thumbnail of the role in use is loaded from Resources by role path and shown in
        // every roleImg, whatever tab is open.
        Sprite s = Resources.Load(headThumbFile, typeof(Sprite)) as Sprite;
        foreach (Image img in roleImg) {
            img.sprite = s;
        }
    }

    /// <summary>
    /// Resets each EmojiItem's visuals. Unowned emojis get a buy button and no raycasts on their
    /// select background, so only owned emojis can be clicked to select. The emoji in use gets the
    /// white highlight and the keep marker.
    /// </summary>
    void EventLoadEmojis()
    {
        GameUser gu = GameUser.Instance ();
        EmojiItem[] items = emojiSelectGO.GetComponentsInChildren<EmojiItem> ();
        for (int i = 0; i < items.Length; i++) {
            items [i].selectBkgGO.color = Color.clear;
            items [i].bkgGO.SetActive (false);
            items [i].buyBtnGO.SetActive (false);
            items [i].keepGO.SetActive (false);
            if (!gu.emojiThemes.Contains (items [i].index)) {//没购买
                items [i].buyBtnGO.SetActive (true);
                items [i].selectBkgGO.raycastTarget = false;
            } else {
                items [i].selectBkgGO.raycastTarget = true;
            }

            if (gu.curEmojiTheme == items [i].index) {//选中
                items [i].selectBkgGO.color = Color.white;
                items [i].name.color = Color.white;
                items [i].keepGO.SetActive (true);
            } else {
                items [i].name.color = Color.black;
                items [i].bkgGO.SetActive (true);
                items [i].keepGO.SetActive (false);
            }
        }
        LocalizationLabel ();
    }

    /// <summary>
    /// Instantiates one MazeRole model per RolesRes entry, plus a leading random-role model, and
    /// parents them all under roleContain. It then initialises the scroll trigger at the forced
    /// index, or at the index of the role in use.
    /// </summary>
    void EventLoadRoles()
    {
        // Starting at -1 puts the random-role prefab at list index 0, shifting every catalogue
        // role up by one.
        for (int i = -1; i < RolesRes.roles.Count; i++) {
            string roleid = i == -1 ? "random_role" : RolesRes.roles [i].roleId;
            string rolesfile = string.Format ("{0}{1}", "prefabs/roles/", roleid);
            GameObject roleGO = (GameObject)Instantiate (Resources.Load (rolesfile));
            MazeRole mrole = roleGO.GetComponent<MazeRole> ();
            mrole.rolePath = roleid;
            mrole.enabled = false;
            mrole.PlayAnim (MazeRole.STATUS_STAND);
            roles.Add (mrole);

            Transform goTransform = roleGO.GetComponent<Transform> ();
            goTransform.parent = roleContain;
            goTransform.localScale = new Vector3 (scale.x, scale.y, scale.z);
            // Parked far away; ResetPosition later overwrites the position of every model near the
            // focused index and deactivates the rest.
            goTransform.localPosition = new Vector3 (1000, 1000, 0);
            goTransform.localEulerAngles = new Vector3 (17, 125, -19);
            // The layer is set on every descendant, since setting it on the root alone leaves
            // children unchanged.
            foreach (Transform childTF in roleGO.GetComponentsInChildren<Transform>()) {
                childTF.gameObject.layer = LayerMask.NameToLayer ("UI");
            }
        }
            
        // If the role in use is not in the list, the index falls back to 0, the random entry.
        curRoleIndex = roles.FindIndex (obj=>obj.rolePath == GameUser.Instance().curUseRole);
        if (curRoleIndex < 0) {
            curRoleIndex = 0;
        }

        // A remembered index wins over the role in use. Init calls OnRoleScrollTo and
        // OnRoleFocusTo, which write roleForceIndex, so it is cleared again right after Init;
        // later scrolls set it anew.
        curRoleIndex = roleForceIndex != -1 ? roleForceIndex : curRoleIndex;
        roleForceIndex = curRoleIndex;
        scrollTrigger.totalNum = roles.Count;
        scrollTrigger.unit = unit;
        scrollTrigger.startIndex = 0;
        scrollTrigger.Init (roleForceIndex);
        roleForceIndex = -1;

        UpdateSelect ();
    }

    /// <summary>
    /// Same layout as EventLoadRoles, for build themes. Index 0 loads GameRes.THEME_BUILD_RANDOM,
    /// and index i loads THEME_BUILDHEAD followed by BuilderSellOrder[i - 1].
    /// </summary>
    void LoadBuilds()
    {
        for (int i = -1; i < GameRes.BuilderSellOrder.Length; i++) {
            string buildPath = i == -1 ? GameRes.THEME_BUILD_RANDOM : string.Format ("{0}{1}",GameRes.THEME_BUILDHEAD,GameRes.BuilderSellOrder[i]);
            GameObject roleGO = (GameObject)Instantiate (Resources.Load (buildPath));
            MazeRole mrole = roleGO.GetComponent<MazeRole> ();
            mrole.rolePath = buildPath;
            mrole.enabled = false;
            builds.Add (mrole);

            Transform goTransform = roleGO.GetComponent<Transform> ();
            goTransform.parent = buildContain;
            goTransform.localScale = new Vector3 (scale.x, scale.y, scale.z);
            goTransform.localPosition = new Vector3 (1000, 1000, 0);
            goTransform.localEulerAngles = new Vector3 (17, 125, -19);
            foreach (Transform childTF in roleGO.GetComponentsInChildren<Transform>()) {
                childTF.gameObject.layer = LayerMask.NameToLayer ("UI");
            }
        }

        // Same mapping as in EventUpdateShop: -1 becomes 0, any other theme becomes its sell-order
        // position plus one.
        if (buildForceIndex == -1) {
            buildForceIndex = GameUser.Instance().curBuildTheme==-1 ? 0: Array.IndexOf (GameRes.BuilderSellOrder,GameUser.Instance().curBuildTheme)+1;
        }
        curBuildIndex = buildForceIndex;
        scrollTrigger.totalNum = builds.Count;
        scrollTrigger.unit = unit;
        scrollTrigger.startIndex = 0;
        scrollTrigger.Init (curBuildIndex);
        buildForceIndex = -1;

        UpdateSelect ();
    }

    /// <summary>
    /// Leaves to the panel recorded by the gold shortcut, or to the main panel when none is
    /// recorded; ignored once the panel is ending.
    /// </summary>
    public void OnBack()
    {
        if(isEnd)
            return;
        effectStar.Stop ();
        FindObjectOfType<UI3DEnv> ().UpdateEnv ();

        if (um.GoldsGrow._lastPannel == null) {
            NextPanel (um.mainPanel.gameObject);
        } else {
            NextPanel (um.GoldsGrow._lastPannel);
        }
    }

    /// <summary>
    /// Tab button handler; index is one of the *_ITEM constants.
    /// </summary>
    public void OnChangeChoice(int index)
    {
        if(isEnd)
            return;
        choiceItemIndex = index;
        EventUpdateShop ();
    }

    /// <summary>
    /// The product id is the purchase prefix followed by the coin count, and NativeCallback parses
    /// that count back out. Outside iOS and Android the callback runs directly with type 0, so the
    /// gold is granted at once.
    /// </summary>
    public void OnBuyCoins(int coins){
        if(isEnd)
            return;
        // Subscribes only once per enable; OnDisable unsubscribes.
        if (vnInstance == null) {
            vnInstance = FindObjectOfType<VectorNativeInstance> ();
            vnInstance.mCallBack += NativeCallback;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            com.vector.VectorNative.invokeNative (112, string.Format ("com.cube.online.get{0}", coins));
        } else if (Application.platform == RuntimePlatform.Android) {
            com.vector.VectorNative.invokeNative (112, string.Format ("com.cube.online.get{0}", coins));
        } else {
            NativeCallback (0, string.Format ("com.cube.online.get{0}", coins));
        }
    }

    /// <summary>
    /// Starts a native purchase of the focused role with its iOS or Android pay ID. curRoleIndex -
    /// 1 turns the list index into the RolesRes index. Nothing is sent on other platforms.
    /// </summary>
    public void OnUnLockMoney()
    {
        if(isEnd)
            return;
        if (vnInstance == null) {
            vnInstance = FindObjectOfType<VectorNativeInstance> ();
            vnInstance.mCallBack += NativeCallback;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            com.vector.VectorNative.invokeNative (112, RolesRes.roles[curRoleIndex-1].iosPayID);
        } else if (Application.platform == RuntimePlatform.Android) {
            com.vector.VectorNative.invokeNative (112, RolesRes.roles[curRoleIndex-1].androidPayID);
        }
    }

    /// <summary>
    /// Handles type 0 only. Coin messages credit the parsed suffix, e.g. a suffix of 500 adds 500
    /// gold; a suffix that fails to parse throws before gold changes, and the catch ignores it. Any
    /// other message is matched as a role pay ID for the current platform.
    /// </summary>
    public void NativeCallback(int type, string msg)
    {
        if (type == 0) {
            if (msg != null && msg.StartsWith ("com.cube.online.get")) {
                try{
                    string getgold = msg.Replace("com.cube.online.get","");
                    int add = Int32.Parse(getgold);
                    GameUser.Instance().gold += add;

                    um.topPanel.EventUpdateGoldNum();
                }catch(Exception){
                }
                return;
            }

            GameUser gu = GameUser.Instance();
            int roleIndex = RolesRes.roles.FindIndex (item=>{
                if(Application.platform == RuntimePlatform.IPhonePlayer){
                    return item.iosPayID == msg;
                }else if(Application.platform == RuntimePlatform.Android){
                    return item.androidPayID == msg;
                }else {
                    return false;
                }
            });
            // Unlocks only if the paid role is still the focused one; EffectUnlock(true) skips the
            // gold charge.
            if ((curRoleIndex - 1) == roleIndex) {
                EffectUnlock (true);
            }
        }

    }

    /// <summary>
    /// Buys emoji theme index for GameRes.EmojiSellGold[index] gold. With too little gold only a
    /// dialog appears and nothing changes. Saves before redrawing so the purchase persists.
    /// </summary>
    public void OnEmojiUnlockGold(int index)
    {
        if(isEnd)
            return;
        GameUser gu = GameUser.Instance ();
        if (gu.gold < GameRes.EmojiSellGold[index]) {
            DialogPanel.ShowDialog (gameObject.transform.parent.gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtMoreGold", "Gold is not enough!"), (DialogPanel.Response response) => {
                return;
            });
        } else {
            gu.gold -= GameRes.EmojiSellGold[index];
            gu.AddEmojiTheme (index);
            GameUser.Save ();
            um.topPanel.EventUpdateGoldNum ();
            EventUpdateShop ();
        }
    }

    /// <summary>
    /// Switches emoji theme only if it is owned and differs from the current one, so repeated taps
    /// neither save nor redraw.
    /// </summary>
    public void OnEmojiSelect(int index){
        if(isEnd)
            return;
        GameUser gu = GameUser.Instance ();
        if (gu.emojiThemes.Contains (index) && index != gu.curEmojiTheme) {
            gu.curEmojiTheme = index;
            GameUser.Save ();
            EventUpdateShop ();
        }
    }

    /// <summary>
    /// Compares gold with the focused item's price and shows a dialog if it is short; EffectUnlock
    /// does the deduction. Prices are read at list index minus one, since list index 0 is the
    /// random entry.
    /// </summary>
    public void OnUnLockGold()
    {
        if(isEnd)
            return;
        GameUser gu = GameUser.Instance ();
        if (choiceItemIndex==ROLE_ITEM) {
            if (gu.gold < RolesRes.roles[curRoleIndex-1].spendGold) {
                DialogPanel.ShowDialog (gameObject.transform.parent.gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtMoreGold", "Gold is not enough!"), (DialogPanel.Response response) => {
                    return;
                });
            } else {
                EffectUnlock ();
            }
        }else if (choiceItemIndex==BUILD_ITEM) {
            if (gu.gold < GameRes.BuilderSellGold[curBuildIndex-1]) {
                DialogPanel.ShowDialog (gameObject.transform.parent.gameObject, DialogPanel.Mode.Single, Localization.getLocalString("txtMoreGold", "Gold is not enough!"), (DialogPanel.Response response) => {
                    return;
                });
            } else {
                EffectUnlock ();
            }
        }

    }


    /// <summary>
    /// Makes the focused item the one in use. Build list index 0 is stored as -1, the random theme;
    /// other indices store BuilderSellOrder[index - 1]. The select button is hidden because the
    /// item is now in use.
    /// </summary>
    public void OnSelect(){
        if(isEnd)
            return;

        selectBtn.SetActive(false);
        if (choiceItemIndex==ROLE_ITEM) {
            GameUser.Instance().curUseRole = roles[curRoleIndex].rolePath;
        }else if (choiceItemIndex==BUILD_ITEM) {
            GameUser.Instance().curBuildTheme = curBuildIndex==0 ? -1 : GameRes.BuilderSellOrder[curBuildIndex-1];
        }
        GameUser.Save();
        UpdateSelect();

    }

    /// <summary>
    /// Moves the single selectArrow onto the model in use, and grays every unowned model except the
    /// random entry at index 0.
    /// </summary>
    void UpdateSelect () {
        GameUser gu = GameUser.Instance();
        if (choiceItemIndex==ROLE_ITEM) {
            //update rolesImg demo
            string headThumbFile = string.Format("{0}{1}", "rolesThumb/", gu.curUseRole);
            Sprite s = Resources.Load(headThumbFile, typeof(Sprite)) as Sprite;
            foreach (Image img in roleImg) {
                img.sprite = s;
            }

            for (int i = 0; i < roles.Count; i++) {
                //update curuse arrow
                if (roles[i].rolePath == gu.curUseRole) {
                    // Reparenting makes the arrow travel with the model as ResetPosition moves it;
                    // bodyHeight is added so the arrow sits above the model.
                    selectArrow.transform.parent = roles[i].transform;
                    selectArrow.transform.localPosition = new Vector3(0.06f, 0.32f + roles[i].bodyHeight, 0.02f);
                    selectArrow.transform.eulerAngles = Vector3.zero;
                    selectArrow.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                }

                //update unlock used
                if (i != 0 && !gu.roles.Contains(roles[i].rolePath)) {
                    roles[i].SwitchGrayEffect (true,143/255f,57/255f,72/255f);
                } else {
                    roles[i].SwitchGrayEffect (false,143/255f,57/255f,72/255f);
                }
            }
        } else if (choiceItemIndex==BUILD_ITEM) {
            // List index i maps to theme -1 for i = 0, else BuilderSellOrder[i - 1], the same
            // mapping OnSelect stores.
            int curThemeIndex = gu.curBuildTheme;
            for (int i = 0; i < builds.Count; i++) {
                int buildindex = i==0 ? -1 : GameRes.BuilderSellOrder[i - 1];
                //update curuse arrow
                if (buildindex == curThemeIndex) {
                    selectArrow.transform.parent = builds[i].transform;
                    selectArrow.transform.localPosition = new Vector3(0.06f, 0.32f + builds[i].bodyHeight, 0.02f);
                    selectArrow.transform.eulerAngles = Vector3.zero;
                    selectArrow.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                }

                //update unlock used
                if (i != 0 && !gu.buildThemes.Contains(buildindex)) {
                    builds[i].SwitchGrayEffect (true,143/255f,57/255f,72/255f);
                } else {
                    builds[i].SwitchGrayEffect (false,143/255f,57/255f,72/255f);
                }
            }

        }
    }

    /// <summary>
    /// Grants the focused role or theme, plays the unlock animation and star effect, and swaps the
    /// unlock buttons for the select button. useMoney true means the item was paid natively, so no
    /// gold is taken. Returns early if the item is already owned, so a repeat call never charges
    /// twice.
    /// </summary>
    void EffectUnlock(bool useMoney = false)
    {
        GameUser gu = GameUser.Instance ();
        if (choiceItemIndex == ROLE_ITEM) {
            if (gu.roles.Contains (roles [curRoleIndex].rolePath)) {
                return;
            }

            //做角色解锁动画
            roles[curRoleIndex].PlayAnim (MazeRole.STATUS_WIN);
            roles[curRoleIndex].SwitchGrayEffect (false,143/255f,57/255f,72/255f);

            // The star effect's callback switches to the move animation only if the same role is
            // still focused when it reports back.
            effectStar.Show (curRoleIndex, (int index) => {
				if (curRoleIndex == index) {
                    roles[curRoleIndex].PlayAnim (MazeRole.STATUS_MOVE);
				}
			});

            MetaUnity.invokeMeta (4097, roles[curRoleIndex].rolePath);
            // The gold price comes from RolesRes at list index minus one.
            gu.gold -= useMoney ? 0 : (int)RolesRes.roles [curRoleIndex - 1].spendGold;
            gu.AddRole (roles [curRoleIndex].rolePath);

            coinUnlock.SetActive (false);
            moneyUnlock.SetActive (false);
            selectBtn.SetActive (true);

            AchieveSystem.WriteAchieve ("NewRole");
            if (gu.roles.Count >= 10) {
                AchieveSystem.WriteAchieve ("TenRole");
            }
            // GameUser.Save runs here only when CheckRoleSelectPanel returns false.
            if (!AchieveSystem.CheckRoleSelectPanel (gameObject.transform.parent.gameObject)) {
                GameUser.Save ();
            }
            
        } else if (choiceItemIndex == BUILD_ITEM) {
            // List index minus one gives the theme id; ownership is checked by id, not by list
            // position.
            int buildIndex = GameRes.BuilderSellOrder [curBuildIndex - 1];
            if (gu.buildThemes.Contains (buildIndex)) {
                return;
            }
            builds[curBuildIndex].PlayAnim (MazeRole.STATUS_MOVE);
            builds[curBuildIndex].SwitchGrayEffect (false,143/255f,57/255f,72/255f);
            effectStar.Show (curBuildIndex, null);

            gu.gold -= useMoney ? 0 : GameRes.BuilderSellGold [curBuildIndex-1];
            gu.AddBuildTheme (buildIndex);

            coinUnlock.SetActive (false);
            moneyUnlock.SetActive (false);
            selectBtn.SetActive (true);
            GameUser.Save();
        }

        // Gold display refresh and unlock sound; the early returns above skip both.
        um.topPanel.EventUpdateGoldNum ();
        FmodAudioSystem.PlayOneShot ("event:/UI/解锁新角色");
    }

    /// <summary>
    /// len is the scroll offset, zero or negative as the list advances. The focused index is the
    /// nearest whole number of units: len -370 with unit 180 gives round(2.06) = 2. Offsets outside
    /// the list only reposition the models.
    /// </summary>
    public void OnBuildScrollTo(float len)
    {
		//pos to scale

        if (curBuildIndex != 0) {
            builds[curBuildIndex].PlayAnim (MazeRole.STATUS_STAND);
        }

		int index = Mathf.RoundToInt (-len / unit);
		if (index >= 0 && index < builds.Count) {
			if (curBuildIndex != index) {
				FmodAudioSystem.PlayOneShot ("event:/UI/select 选择角色");
			}
			curBuildIndex = index;
			buildForceIndex = index;
            // The localization key uses index - 1, so the random entry reads key txtBuild_-1.
            name.text = Localization.getLocalString(string.Format("txtBuild_{0}",(index - 1)),"Null");
            // A running star effect stops once focus leaves the item it was shown for.
            if (effectStar.gameObject.activeSelf && index != effectStar.curIndex) {
				effectStar.Stop ();
			}

            GameUser gu = GameUser.Instance();
            bool builded = (index==0) ? true : gu.buildThemes.Contains (GameRes.BuilderSellOrder[index-1]);
            // Unowned themes show their gold price; owned ones show the select button unless
            // already in use.
            if (index != 0 && !builded) {
                selectBtn.SetActive(false);
                moneyUnlock.SetActive (false);
                coinUnlock.SetActive (true);
                goldNumUnlock.text = GameRes.BuilderSellGold[index-1].ToString();
            } else {
                coinUnlock.SetActive (false);
                moneyUnlock.SetActive (false);

                if((index==0 && gu.curBuildTheme==-1) || ( index!= 0 && GameRes.BuilderSellOrder[index-1]==gu.curBuildTheme)){
                    selectBtn.SetActive (false);
                }else {
                    selectBtn.SetActive (true);

                }
            }

		}

        ResetPosition (len, builds);
    }

    public void OnBuildFocusTo(int index)
    {
        curBuildIndex = index;
        buildForceIndex = index;
        name.text = Localization.getLocalString(string.Format("txtBuild_{0}",(index - 1)),"Null");

        if (curBuildIndex != 0) {
            builds[curBuildIndex].PlayAnim (MazeRole.STATUS_MOVE);
        }

    }

    /// <summary>
    /// Lays models out on a rising diagonal (y is two thirds of x) relative to the scroll offset.
    /// Only list indices from index - 3 to index + 4 are shown; the rest are deactivated.
    /// </summary>
    private void ResetPosition(float len, List<MazeRole> dataList)
    {
        int index = Mathf.RoundToInt (-len / unit);
        float lastPos = (index - 1) * unit;
        float nextPos = (index + 1) * unit;
        for (int i = 0; i < dataList.Count; i++) {
            Transform tf = dataList [i].GetComponent<Transform> ();
            if (i >= index - 3 && i <= index + 4) {
                Vector3 v = tf.localPosition;
                if (i == index) {
                    Vector3 s = tf.localScale;
                    // rate is 0 when the focused item is centred and nears 1 as it moves off, so
                    // its scale runs from 540 down to 300. For len -270, index rounds to 2, rate
                    // is |270 - 360| / 180 = 0.5, and scale is 420.
                    float rate = Mathf.Abs(Mathf.Abs (len) - index * unit) / unit;
                    s.x = 300 * 1.8f - rate * (300 * 1.8f - 300);
                    s.y = s.x;
                    s.z = s.x;
                    tf.localScale = s;
                    v.x = i * unit + len;
                    // The focused item is also lowered by up to half a unit: 90 at rate 0, none at
                    // rate 1.
                    v.y = v.x * 2 / 3f - (1 - rate) * unit * 0.5f;
                } else {
                    if (i < index) {
                        // Items before the focused one are pushed a further 0.3 unit left,
                        // widening the gap on that side.
                        v.x = (i - 0.3f) * unit + len;
                    } else {
                        v.x = i * unit + len;
                    }
                    tf.localScale = scale;
                    v.y = v.x * 2 / 3f;
                }
                tf.localPosition = v;
                tf.gameObject.SetActive (true);
            } else {
                tf.gameObject.SetActive (false);
            }
        }
    }

    /// <summary>
    /// Same flow as OnBuildScrollTo, for roles. A role still playing its win animation from an
    /// unlock is not reset to standing.
    /// </summary>
    public void OnRoleScrollTo(float len)
    {
        if (curRoleIndex != 0 && roles[curRoleIndex].animator.GetInteger("AnimState")!=MazeRole.STATUS_WIN) {
            roles[curRoleIndex].PlayAnim (MazeRole.STATUS_STAND);
        }

        //pos to scale
        int index = Mathf.RoundToInt (-len / unit);
        if (index >= 0 && index < roles.Count) {
            if (curRoleIndex != index) {
                FmodAudioSystem.PlayOneShot ("event:/UI/select 选择角色");
            }
            curRoleIndex = index;
            roleForceIndex = index;
            // The name key is role_ followed by the role path.
            name.text = Localization.getLocalString(string.Format("role_{0}",roles[curRoleIndex].rolePath),"Null");
            if (effectStar.gameObject.activeSelf && curRoleIndex != effectStar.curIndex) {
                effectStar.Stop ();
            }

            GameUser gu = GameUser.Instance();
            bool owned = gu.roles.Contains(roles[curRoleIndex].rolePath);
            // Unowned roles show their RolesRes gold price; moneyUnlock stays hidden on both
            // branches.
            if (index != 0 && !owned) {
                selectBtn.SetActive(false);
                coinUnlock.SetActive (false);
                moneyUnlock.SetActive (false);

                RoleResItem roleItem = RolesRes.roles[index-1];
                coinUnlock.SetActive (true);
                goldNumUnlock.text = roleItem.spendGold.ToString ();

            } else {
                coinUnlock.SetActive (false);
                moneyUnlock.SetActive (false);

                if(gu.curUseRole != roles[curRoleIndex].rolePath){
                    selectBtn.SetActive (true);
                }else {
                    selectBtn.SetActive (false);
                }
            }

        }
        ResetPosition (len, roles);
    }

    /// <summary>
    /// Called when scrolling settles; starts the move animation unless the role is mid-unlock.
    /// </summary>
    public void OnRoleFocusTo(int index)
    {
        curRoleIndex = index;
        roleForceIndex = index;
        name.text = Localization.getLocalString(string.Format("role_{0}",roles[curRoleIndex].rolePath),"Null");

        if (curRoleIndex != 0 && roles[curRoleIndex].animator.GetInteger("AnimState")!=MazeRole.STATUS_WIN) {
            roles[curRoleIndex].PlayAnim (MazeRole.STATUS_MOVE);
        }
    }
        
    /// <summary>
    /// Reports whether gold covers the cheapest unowned role, build theme or emoji theme. mincost
    /// starts at a fixed ceiling that any cheaper unowned price replaces. If everything is owned it
    /// stays at that ceiling, and the result depends on gold reaching it.
    /// </summary>
    public static bool CheckShopRequest(){
        GameUser gu = GameUser.Instance ();
        int mincost = 16777215;
        for (int i = 0; i < RolesRes.roles.Count; i++) {
            if (!gu.roles.Contains (RolesRes.roles [i].roleId) && mincost > RolesRes.roles [i].spendGold) {
                mincost = (int)RolesRes.roles [i].spendGold;
            }
        }
        for (int i = 0; i < GameRes.BuilderSellGold.Length; i++) {
            // BuilderSellGold[i] is paired with BuilderSellOrder[i], the same pairing the carousel
            // uses at list index i + 1.
            if (!gu.buildThemes.Contains (GameRes.BuilderSellOrder [i]) && mincost > GameRes.BuilderSellGold [i]) {
                mincost = GameRes.BuilderSellGold [i];
            }
        }

        for (int i = 0; i < GameRes.EmojiSellGold.Length; i++) {
            if (!gu.emojiThemes.Contains (i) && mincost > GameRes.EmojiSellGold [i]) {
                mincost = GameRes.EmojiSellGold [i];
            }
        }
        if (gu.gold >= mincost) {
            return true;
        }
        return false;
    }
}
