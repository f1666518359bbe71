/*
 * Shows the maze game's win screen. On enable it plays a win sound and binds the back key to
 * OnHome. On start it spawns the player's role model, frozen in its win animation, under a UI
 * parent and shows the user's name. OnHome picks the main panel, leaves the PvP game, and starts a
 * coroutine that loads the MazeGame scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FinishGuide : BasePanel
{

    public GameObject p1RoleParent;
    public Text p1Name;
  

    MazeGame game;
    private KeyBoardListener kbl;

    void Start()
    {
        base.Start();
        game = FindObjectOfType<MazeGame>();
        AddRole(p1RoleParent, game.selfRole.rolePath);
        p1Name.text = GameUser.Instance().name;
        FmodAudioSystem.PlayOneShot("event:/UI/fireworks 烟花");

    }
    /// <summary>
    /// 打开界面时使用这个监监听
    /// </summary>
    void OnEnable()
    {
        base.OnEnable();
        FmodAudioSystem.PlayOneShot("event:/UI/win 胜利");
        kbl = FindObjectOfType<KeyBoardListener>();
        kbl.onBackKeyEvent = OnHome;
    }

    void OnDisable()
    {
        base.OnDisable();
        // OnEnable must have run first, or kbl is still null here.
        kbl.onBackKeyEvent = null;

    }
   

    GameObject AddRole(GameObject parent, string rolePath)
    {
        GameObject role = Instantiate(Resources.Load(string.Format("{0}{1}", "prefabs/roles/", rolePath))) as GameObject;
        MazeRole r = role.GetComponent<MazeRole>();
        r.enabled = false;
        r.PlayAnim(MazeRole.STATUS_WIN);
        role.transform.parent = parent.transform;
        game.mazeWay.target.ChangeParent(r.gameObject, Vector3.zero);
       
        role.transform.localPosition = Vector3.zero;
        role.transform.localEulerAngles = Vector3.zero;
        role.transform.localScale = Vector3.one;
        foreach (Transform t in role.GetComponentsInChildren<Transform>())
        {
            // Every child is moved, not just the root, so the whole model sits on the UI layer.
            t.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        return role;
    }

    IEnumerator BackToMain() {
        isEnd = true;
        // A real-time wait still elapses when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.1f);
        NextScene("MazeGame");
    }
    public void OnHome()
    {
        // Once BackToMain sets isEnd, further back presses cannot start a second scene load.
        if (isEnd) return;
        UIManager.showPanel = Types.PanelType.mainPanel.ToString();
        game.pvpManage.LeaveGame();
       
         StartCoroutine("BackToMain");
       
    }
    void Update()
    {
        base.Update();
    }

  
}
