/*
 * Drives one player's avatar in the maze from a queue of MazeBlock events. CreateRole builds the
 * role and seeds the queue with a MOVE to the start cell. Other code appends events with AddEvent
 * and calls InvokeUpdate once per frame. Each update, SpendRoleEvent consumes every event not yet
 * seen, changing the target cell, speed modifiers, effects and flags. UpdateMove then steps the
 * transform toward that target, picks an animator state and steps the animator by hand. curPoint,
 * cachePoint and fallbackIndex are shared between these steps and OnTarget, which reports arrival
 * through onRunToTarget.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.vector.NetworkData;

public class MazeRole : MonoBehaviour {

	/// <summary>
	/// Animator AnimState values. UpdateMove picks one each frame, and VERTIGO and WIN override
	/// STAND or MOVE.
	/// </summary>
	public const int STATUS_STAND = 0;
	public const int STATUS_MOVE = 1;
	public const int STATUS_VERTIGO = 3;
	public const int STATUS_WIN = 4;
	/// <summary>
	/// Resting local y of the role. UpdateMove restores it each frame while the game is running,
	/// unless the role is falling onto its target cell.
	/// </summary>
	public const float posY = 0.12f;//原始体高 0.13f
    public const float sightHeight = 0.28f;
    /// <summary>
    /// Callback type for onRunToTarget. It receives the event block at fallbackIndex when the role
    /// reaches its target.
    /// </summary>
    public delegate void RunToTarget(MazeBlock block);

	/// <summary>
	/// 角色酸高（身高，块为字位）
	/// </summary>
	public float bodyHeight;

	/// <summary>
	/// 角色模型（可以是多级模型父级）
	/// </summary>
    public GameObject bodyGo;

	/// <summary>
	/// 1P 的闪光效果
	/// </summary>
	public ParticleSystem effect_niba;

	/// <summary>
	/// 已死亡 效果节点引用
	/// </summary>
	public ParticleSystem effect_dead;
    /// <summary>
    /// 爆炸 效果节点引用
    /// </summary>
    public ParticleSystem effect_bomb;
	
	/// <summary>
	/// 火焰地板 效果节点引用
	/// </summary>
	public ParticleSystem effect_hui;

    /// <summary>
    /// 虚晕 特效
    /// </summary>
    public GameObject effect_vertigo;
    /// <summary>
    /// 减速 特效
    /// </summary>
    public ParticleSystem effect_speedDown;
    /// <summary>
    /// 瞬移 特效
    /// </summary>
    public ParticleSystem effect_flashIn;

	/// <summary>
	/// self/1p 定位点箭头节点
	/// </summary>
	[HideInInspector]
	public MazeRoleWidget selfFlag;

	/// <summary>
	/// 角色名称
	/// </summary>
	[HideInInspector]
	public string playerName;

	[HideInInspector]
	public string rolePath;

	/// <summary>
	/// 事件队列
	/// </summary>
	public List<MazeBlock> eventList = new List<MazeBlock> ();


	/// <summary>
	/// Index of the next unconsumed event. SpendRoleEvent advances it to eventList.Count, so each
	/// event is handled once.
	/// </summary>
	[HideInInspector]
	public int curIndex;

	[HideInInspector]
	public MazeGame game;

	[HideInInspector]
	public RunToTarget onRunToTarget;

	[HideInInspector]
	public bool	acceptAudio = true;

	[HideInInspector]
	public bool isSelf;
	
	[HideInInspector]
	public bool isWin;
	
	/// <summary>
	/// Cell the role logically occupies. During a one-cell step it lags behind cachePoint and
	/// catches up in OnTarget.
	/// </summary>
	[HideInInspector]
	public MazePos curPoint;
	/// <summary>
	/// Multiplier set by SPEEDMODFILY events and reset to 1 on REBORN. A value below 1 also sets
	/// the dirtyMove audio parameter in AudioStep.
	/// </summary>
	[HideInInspector]
	public float speedScale = 1;
	/// <summary>
	/// Last arrow passed to RotateTo. It starts at -1 so the first call always rotates.
	/// </summary>
	[HideInInspector]
	public int cacheArrow = -1;
	[HideInInspector]
	public Animator animator;
	[HideInInspector]
	public bool activeFall  = false;
	/// <summary>
	/// While this is true, movement and trigger callbacks are suppressed and BOMB, VERTIGOIN and
	/// FLASHIN events are ignored. DIE, BOMB and FLASHIN set it; an accepted REBORN clears it.
	/// </summary>
	[HideInInspector]
	public bool activeAmanda = false;
	/// <summary>
	/// Set by FLASHIN. A REBORN tagged "activeFlash" is accepted only while this is true.
	/// </summary>
	[HideInInspector]
	public bool activeFlash = false;//瞬移
	/// <summary>
	/// Target cell that UpdateMove walks toward. SpendRoleEvent writes it only when activeAmanda is
	/// false.
	/// </summary>
	[HideInInspector]
	public MazePos cachePoint;

	/// <summary>
	/// Set by TrusteeshipIn. While it is set, the role follows this widget's position instead of
	/// walking to cachePoint, and takes the widget's m_Pos as its current cell.
	/// </summary>
	[HideInInspector]
	public MazeWidget trusteeshipTarget;


	private TrailGhostManager ghostManager;
	private MazeMusic mazeMusic;
	private FmodAudioPlayer fastPlayer;

	/// <summary>
	/// Index of the event that last set the target or state. OnTarget passes that event to
	/// onRunToTarget, and UpdateMove checks it for REBORN.
	/// </summary>
	private int fallbackIndex;

	/// <summary>
	/// 减速time
	/// </summary>
	private float slowTime;

	/// <summary>
	/// 加速time
	/// </summary>
	private float fastTime;

	/// <summary>
	/// Fixed duration that RotateTo uses for every animated turn.
	/// </summary>
	[HideInInspector]
	public static float rotSelfTime = 0.37f;

	/// <summary>
	/// 创建角色
	/// </summary>
	/// <param name="game">Game.</param>
	/// <param name="rolePath">Role path.</param>
	/// <param name="name">Name.</param>
	/// <param name="isSelf">是否自己</param>
	/// <param name="curPos">Cur position.</param>
	public static MazeRole CreateRole(MazeGame game, string rolePath, string name, bool isSelf, MazePos curPos){
		// The prefab path is "prefabs/roles/" plus rolePath. Parenting under game.roleGO makes the
		// local position set below relative to the maze.
		GameObject roleGo = Object.Instantiate (Resources.Load (string.Format ("{0}{1}", "prefabs/roles/", rolePath))) as GameObject;
		roleGo.transform.parent = game.roleGO.transform;
        


		MazeRole role = roleGo.GetComponent<MazeRole> ();
		role.isSelf = isSelf;
		role.game = game;
        role.SwitchGrayEffect(false);
		role.rolePath = rolePath;
		role.playerName = name;
	
	
		// The marker widget is parented to the main camera, not to the role, so CleanSelf destroys
		// it separately.
		GameObject flagObject = Object.Instantiate(Resources.Load("prefabs/ui/role_wiget")) as GameObject;
		flagObject.transform.parent = Camera.main.transform;

		role.selfFlag = flagObject.GetComponent<MazeRoleWidget> ();
		role.selfFlag.Init (isSelf);

		// Seeding the queue with a MOVE to the start cell makes fallbackIndex 0 valid and gives
		// LastBlock an entry from the start.
		MazeBlock firstBlock = new MazeBlock(curPos, MazeRoleEvent.MOVE, 0);
		firstBlock.arrow = MazeArrow.Up;
		role.AddEvent (firstBlock);

		//初始化位置
		Vector3 pos = role.transform.localPosition;
		// Cell to local position: the column maps to x and the row to z, each scaled by
		// MazeGame.SIZE. For example, row 2 and column 3 give x = 3*SIZE and z = 2*SIZE.
		pos.x = curPos.m_Col * MazeGame.SIZE;
		pos.z = curPos.m_Row * MazeGame.SIZE;
		pos.y = posY;
		role.transform.localPosition = pos;


		//初始化动画
		role.PlayAnim (MazeRole.STATUS_STAND);

		//初始化角色朝向
		role.RotateTo (0, 0);

	
		// curPoint and cachePoint start equal, so no step is pending.
		role.curPoint = curPos;
		role.cachePoint = curPos;


		return role;
	}
    /// <summary>
    /// Turns the gray tint on or off for every MeshRenderer under bodyGo, using r, g and b as
    /// _GrayFactor. Because sharedMaterial is edited, the change reaches every object that uses the
    /// same material. Meshes on either named shader are first moved to VertexLit when a game exists
    /// and themeIndex is 1, and to Shadow otherwise.
    /// </summary>
    public void SwitchGrayEffect(bool enable, float r = 0.5607843f, float g = 0.2235294f, float b = 0.2823529f){
        MeshRenderer[] meshs = bodyGo.GetComponentsInChildren<MeshRenderer> ();
		for (int i=0;i<meshs.Length;i++) {
            
            if (meshs[i].sharedMaterial.shader.name == "Vector/VertexLit" 
				|| meshs[i].sharedMaterial.shader.name == "Vector/Shadow") {
				if(game != null && MazeGame.themeIndex == 1){
					meshs[i].sharedMaterial.shader = Shader.Find("Vector/VertexLit");
				}else {
					meshs[i].sharedMaterial.shader = Shader.Find("Vector/Shadow");
				}
			}

			meshs[i].sharedMaterial.SetInt("_EnableGray", enable? 1 : 0);
            meshs[i].sharedMaterial.SetColor("_GrayFactor", new Color(r, g, b));
        }
	}


	/// <summary>
	/// Shows the role and plays its drop-in animation. Start hides the role until this is called.
	/// </summary>
	public void DropRole(){
		gameObject.SetActive (true);
		StartCoroutine ("ShowDropRole");
	}
	/// <summary>
	/// Samples the role_down clip by hand each frame and keeps only its y, so the role drops
	/// straight down onto its current x and z. The loop ends once elapsed time reaches the clip
	/// length.
	/// </summary>
	IEnumerator ShowDropRole() {
		AnimationClip animClip = Instantiate(Resources.Load("anim/game/role/role_down")) as AnimationClip;
		FmodAudioSystem.PlayOneShot("event:/Game/role/drop down");

		float tim = 0;
		while (tim < animClip.length) {
			tim += Time.deltaTime;
			Vector3 pos = gameObject.transform.localPosition;
		
			animClip.SampleAnimation(gameObject, tim);
			pos.y = gameObject.transform.localPosition.y;
			gameObject.transform.localPosition = pos;
			if (tim < animClip.length) {
				yield return new WaitForEndOfFrame ();
			}
		}
	}

	// Use this for initialization
	void Start () {
		// Start leaves the role inactive until DropRole runs. The TrailGhostManager is added here,
		// so ghostManager is null before Start.
		trusteeshipTarget = null;
		gameObject.SetActive (false);//默认不激活
		curIndex = 0;
		fallbackIndex = 0;
		animator = GetComponent<Animator>();

        effect_vertigo.SetActive(false);

		ghostManager = gameObject.AddComponent<TrailGhostManager>();

		mazeMusic = FindObjectOfType<MazeMusic> ();
	}

	/// <summary>
	/// 清理用的
	/// </summary>
	public void CleanSelf(){
		// The marker is destroyed separately because it lives under the camera rather than the
		// role.
		eventList.Clear ();
		DestroyObject (selfFlag.gameObject);
		DestroyObject (gameObject);
	}
	
	/// <summary>
	/// 添加一个事件
	/// </summary>
	/// <param name="newEvent">New event.</param>
	public void AddEvent(MazeBlock newEvent){
		// Each event is stamped with the game's timestamp when it is queued.
		newEvent.inTimeStamp = game.timestamp;
		eventList.Add (newEvent);
	}
	
	/// <summary>
	/// 最后一个块
	/// </summary>
	/// <returns>Maze position.</returns>
	public MazeBlock LastBlock() {
		// Assumes at least one event. The MOVE added by CreateRole keeps this true until CleanSelf
		// clears the list.
		return this.eventList [eventList.Count - 1];
	}

	/// <summary>
	/// Commits the pending cell and reports arrival with the event at fallbackIndex.
	/// </summary>
	void OnTarget(){
		curPoint = this.cachePoint;
		if (this.onRunToTarget != null) {
			this.onRunToTarget (eventList [this.fallbackIndex]);
		}
	}

	/// <summary>
	/// Turns the role to yaw -90 + 90*arrow, so arrow 0 gives -90 and arrow 2 gives 90. A repeat of
	/// cacheArrow is skipped. Any positive time is replaced by rotSelfTime, so the 0.48 default
	/// only marks the turn as animated; zero or less snaps at once.
	/// </summary>
	public void RotateTo(int arrow, float time = 0.48f){
		if (arrow == this.cacheArrow) {
			return ;
		}
		if (time > 0) {
			time = rotSelfTime;
		}
		if (time <= 0) {
			this.gameObject.transform.eulerAngles = new Vector3(0, -90+90 * arrow, 0);
		} else {
			// Stopping running tweens first keeps an earlier rotation from fighting the new one.
			iTween.Stop(this.gameObject);
			iTween.RotateTo (this.gameObject,
		                     iTween.Hash (
				"y", -90+90 * arrow,
				"looptype", "none",
				"islocal", false,
				"time", time
			));
		}
		this.cacheArrow = arrow;
	}

	/// <summary>
	/// Five hide and show cycles of 0.08 s each, about 0.8 s of blinking after REBORN.
	/// </summary>
	IEnumerator BlinkBody() {
		for (int i = 0; i < 5; i++) {
			yield return new WaitForSeconds (0.08f);
			bodyGo.SetActive (false);
			yield return new WaitForSeconds (0.08f);
			bodyGo.SetActive (true);
		}
	}

	//输出预测的状态 0:停止 1:行走
	private void UpdateMove(){
		Vector3 pos = transform.localPosition;
		float BEAT = MazeGame.SIZE;
		// Combined speed factor: speedScale, halved while slowTime lasts, then multiplied by 1.5
		// while fastTime lasts. With speedScale 1 and both timers running it is 0.5 * 1.5 = 0.75.
		float speedRate = this.speedScale*(this.slowTime <= 0 ? 1 : 0.5f) * (this.fastTime <= 0 ? 1 : 1.5f);
		// Distance moved this frame in world units. Unscaled time keeps movement independent of
		// Time.timeScale.
		float mvSpeed = MazeGame.mvSpeed * BEAT * Time.unscaledDeltaTime * speedRate;

		if (slowTime > 0) {
			slowTime -= Time.unscaledDeltaTime;
		}

		if (fastTime > 0) {
			fastTime -= Time.unscaledDeltaTime;
		}



		// Events are consumed before cachePoint is read, so this frame walks toward the newest
		// target.
		SpendRoleEvent ();

		//Ä¿±ê
		MazePos posPoint = this.cachePoint;
		float posZ = posPoint.m_Row * BEAT;
		float posX = posPoint.m_Col * BEAT;

		//预测状态
		int status = STATUS_STAND;
	
		bool isOverflow = false;

		// Only the p2 role is checked for drift. If the target is more than two cells away in row
		// or column, the role snaps there instead of walking. For example, z/BEAT = 1.4 gives row
		// 1, and a target in row 4 is a gap of 3.
		if (this.game.p2Role == this) {
			int _row = Mathf.FloorToInt(transform.localPosition.z / BEAT);
			int _col = Mathf.FloorToInt(transform.localPosition.x / BEAT);
			isOverflow = Mathf.Abs(posPoint.m_Row - _row) > 2 ||
				Mathf.Abs(posPoint.m_Col - _col) > 2;

			if (isOverflow) {
				Debug.LogWarning ("需要瞬移当前格子" + _row + " "+ _col + " 目标格子 " + posPoint.m_Row + " " + posPoint.m_Col);
			}
		}

		// A REBORN or a large drift places the role on the target cell at once.
		if (eventList [this.fallbackIndex].roleEvent == MazeRoleEvent.REBORN || isOverflow) {
			status = STATUS_STAND;
			pos.x = posX;
			pos.z = posZ;
		} else if (this.trusteeshipTarget != null) {
			// Following a widget uses a fixed 1.2 times base speed and ignores speedRate. Each
			// axis moves by at most that step, or by the remaining gap when smaller, so the role
			// lands exactly on the widget's x and z.
			float localMvSpeed = MazeGame.mvSpeed * BEAT * Time.unscaledDeltaTime * 1.2f;

			Vector3 trusteeshipPos = trusteeshipTarget.transform.position;
			Vector3 TargetOffset = trusteeshipPos - pos;
			pos.x += (Mathf.Abs (TargetOffset.x) < localMvSpeed ? TargetOffset.x : (TargetOffset.x > 0 ? localMvSpeed : -localMvSpeed));
			pos.z += (Mathf.Abs (TargetOffset.z) < localMvSpeed ? TargetOffset.z : (TargetOffset.z > 0 ? localMvSpeed : -localMvSpeed));
			
			if (!activeAmanda) {
				if(pos.x == trusteeshipPos.x && pos.z == trusteeshipPos.z) {
					status = STATUS_STAND;
				} else {
					status = STATUS_MOVE;
				}
			}
			curPoint = trusteeshipTarget.m_Pos;
			cachePoint = curPoint;
		} else {
			// While activeAmanda holds, the role neither moves nor leaves STAND.
			if (!activeAmanda) {
				if (pos.x != posX || pos.z != posZ) {
					status = STATUS_MOVE;
					
					// Each axis steps toward the target and is clamped so it never overshoots.
					if (posZ > pos.z) {
						pos.z += mvSpeed;
						pos.z = pos.z > posZ ? posZ : pos.z;
					} else if (posZ < pos.z) {
						pos.z -= mvSpeed;
						pos.z = pos.z < posZ ? posZ : pos.z;
					}
					
					
					if (posX > pos.x) {
						pos.x += mvSpeed;
						pos.x = pos.x > posX ? posX : pos.x;
					} else if (posX < pos.x) {
						pos.x -= mvSpeed;
						pos.x = pos.x < posX ? posX : pos.x;
					}
					
	
					// Arrival is reported once the role is within half a cell of the target on
					// both axes, before it reaches the centre. curPoint then equals the target, so
					// OnTarget does not fire again.
					if (!curPoint.Equal (posPoint)) {
						float r = BEAT*0.5f;
						
						if (pos.x <= posX+r && pos.x >= posX - r
							&& pos.z <= posZ+r && pos.z >= posZ - r) {
							OnTarget();
						}
					}
				} else {
					status = STATUS_STAND;
					pos.x = posX;
					pos.z = posZ;
				}
			}
		}



		// Vertigo and win override the movement status; win is checked last, so it takes
		// precedence over vertigo.
		if (effect_vertigo.activeSelf) {
			status = MazeRole.STATUS_VERTIGO;
		}

		if (isWin) {
			status = MazeRole.STATUS_WIN;
		}

		// The Animator is kept disabled and stepped manually with unscaled time. Its speed follows
		// speedRate, clamped between 0.8 and 1.5; for example, 0.5 becomes 0.8.
		if (animator.isInitialized) {
			animator.enabled = false;
			animator.SetInteger("AnimState", status);
			animator.speed = speedRate;
			animator.speed = animator.speed >= 1.5 ? 1.5f : animator.speed;
			animator.speed = animator.speed <= 0.8f ? 0.8f : animator.speed;
			animator.Update(Time.unscaledDeltaTime);
		}
				
		if (ghostManager != null) {
			// Trail ghosts appear while the role moves faster than normal. They are removed when
			// speed is exactly 1 again or the role stops moving.
			if(speedRate > 1 && status == MazeRole.STATUS_MOVE && ghostManager.beActived == false){
                ghostManager.SwitchGhost(true, 0.2f, transform.parent);
            }else if((speedRate == 1 || status != MazeRole.STATUS_MOVE) && ghostManager.beActived){
                ghostManager.SwitchGhost(false, 0.2f, transform.parent);
            }
        }
		
		// The slow-down particles play only while the role moves with speedRate below 1.
		if (effect_speedDown != null) {
			if ((speedRate == 1 || status != MazeRole.STATUS_MOVE) && effect_speedDown.isPlaying) {
                effect_speedDown.Stop();
			}
			else if (speedRate < 1 && status == MazeRole.STATUS_MOVE && effect_speedDown.isStopped) {
                effect_speedDown.Play();
            }
        }

        
		// Once the role reaches a FALLDOWN cell, it sinks 12 times its walk step per frame.
		// Otherwise y is reset to posY, but only while the game is running.
		if (activeFall && curPoint.Equal (posPoint)) {
			pos.y-=mvSpeed * 12;
		} else {
			if(game.status == MazeGame.Status.RUNNING){
				pos.y = posY;
			}
		}
		transform.localPosition = pos;
	}

	/// <summary>
	/// Per-frame entry point: moves the role first, then places its marker.
	/// </summary>
	public void InvokeUpdate(){
		UpdateMove ();
		this.selfFlag.UpdatePosition ();
	}

	/// <summary>
	/// This can run before Start, so the Animator is fetched on demand.
	/// </summary>
	public void PlayAnim(int animState){
		if (animator == null) {
			animator = GetComponent<Animator> ();
		}
		if (animator != null) {
			animator.SetInteger("AnimState", animState);
		}
	}

	/// <summary>
	/// Plays a step sound when sound is on and acceptAudio allows it; the _2D variant is used when
	/// there is no game. dirtyMove is 1 while speedScale is below 1, and snow is set under the snow
	/// theme.
	/// </summary>
	public void AudioStep(string musicEvent){
		if (FmodAudioSystem.isSound && acceptAudio) {
			FmodAudioPlayer audioPlayer = FmodAudioPlayer.CreateAudioPlayer (this.game == null ? (musicEvent + "_2D") : musicEvent, gameObject, false, transform.position);
			audioPlayer.Create();
			audioPlayer.SetParameter ("dirtyMove", speedScale < 1 ? 1 : 0);
			if(this.game != null && MazeGame.themeIndex == GameRes.THEME_SNOW){
				audioPlayer.SetParameter ("snow", 1);
			}
		}
	}


	/// <summary>
	/// Consumes every event from curIndex onward in order, so a batch added in one frame is applied
	/// together and the last target-setting event wins. posPoint starts as the current target and
	/// is replaced by MOVE, FALLDOWN, REBORN, trusteeship and WIN events. It is written back to
	/// cachePoint only when activeAmanda is false.
	/// </summary>
	private void SpendRoleEvent(){
		MazePos posPoint = this.cachePoint;

		for (; curIndex < this.eventList.Count; curIndex++) {
			int currentIndex = curIndex;

			if (eventList[currentIndex].roleEvent == MazeRoleEvent.MOVE) {
				// During trusteeship, a MOVE only turns the role; the widget keeps control of
				// position.
				if (this.trusteeshipTarget == null) {
					posPoint = eventList[currentIndex].mazePos;
					this.fallbackIndex = currentIndex;
				}

				RotateTo((int)eventList [currentIndex].arrow);
			} else if(eventList[currentIndex].roleEvent == MazeRoleEvent.SPEEDMODFILY){
				speedScale = eventList[currentIndex].extraFloat;
				if(isSelf){
					// The self role holds one boost sound in fastPlayer. It is created when
					// speedScale rises above 1 and stopped when speedScale falls back.
					if(speedScale > 1 && fastPlayer == null){
						fastPlayer = FmodAudioPlayer.CreateAudioPlayer("event:/Game/role/Daoju jiasu", gameObject, false, transform.position);
					}else if(speedScale <= 1 && fastPlayer != null){
						fastPlayer.Stop();
						fastPlayer = null;
					}
				}
			} else if (eventList[currentIndex].roleEvent == MazeRoleEvent.FALLDOWN) {
				// Marks a fall; UpdateMove starts sinking once the role has reached this cell.
				posPoint = eventList [currentIndex].mazePos;
				fallbackIndex = currentIndex;
				activeFall = true;

				RotateTo((int)eventList [currentIndex].arrow);
			} else if (eventList[currentIndex].roleEvent == MazeRoleEvent.DIE) {
                // Death hides the body and cancels any blink. An extraStr containing fireFloor
                // plays effect_hui instead of effect_dead.
                FmodAudioPlayer.CreateAudioPlayer ("event:/Game/role/dead", gameObject, false, transform.position);
				fallbackIndex = currentIndex;
				activeAmanda = true;
				
				StopCoroutine("BlinkBody");
				
				bodyGo.SetActive(false);
				effect_vertigo.SetActive(false);
				if(eventList [currentIndex].extraStr.Contains("fireFloor")){
					effect_hui.Play();
				} else {effect_dead.Play ();}
			} else if(eventList[currentIndex].roleEvent == MazeRoleEvent.REBORN){
				// A REBORN is applied only when extraStr is empty, or is "activeFlash" while
				// activeFlash is true; otherwise it is consumed with no effect. When applied, it
				// places the role on the cell at once, clears death, fall, flash, trusteeship and
				// speed state, and snaps the rotation.
				if((this.activeFlash && eventList[currentIndex].extraStr == "activeFlash")
					|| string.IsNullOrEmpty(eventList[currentIndex].extraStr)){
					FmodAudioPlayer.CreateAudioPlayer ("event:/Game/role/chuanyeu_OUT", gameObject, false, transform.position);
					StartCoroutine("BlinkBody");
					posPoint = eventList[currentIndex].mazePos;
					cachePoint = posPoint;
					curPoint = posPoint;
					fallbackIndex = currentIndex;
					this.OnTarget();
					if(effect_dead.isPlaying){
						effect_dead.Stop();
					}
					
					if(effect_hui.isPlaying){
						effect_hui.Stop();
					}
					
					if(effect_bomb.isPlaying){
						effect_bomb.Stop();
					}
					
					bodyGo.SetActive(true);
                    
                    activeFall = false;
                    activeAmanda = false;
					speedScale = 1;
					slowTime = 0;
					fastTime = 0;
					activeFlash = false;
					this.trusteeshipTarget = null;
					RotateTo((int)eventList[currentIndex].arrow, 0);
				}
			} else if(eventList[currentIndex].roleEvent == MazeRoleEvent.TrusteeshipIn){
                posPoint = eventList[currentIndex].mazePos;
				curPoint = posPoint;
				// The widget is looked up by the GameObject name held in extraStr.
				this.trusteeshipTarget = GameObject.Find(eventList[currentIndex].extraStr).GetComponent<MazeWidget>();
				RotateTo((int)eventList [currentIndex].arrow);
			} else if(eventList[currentIndex].roleEvent == MazeRoleEvent.TrusteeshipOut){
				// Leaving a widget commits its exit cell and reports arrival at once.
				posPoint = eventList[currentIndex].mazePos;
				cachePoint = posPoint;
				curPoint = posPoint;
				
				fallbackIndex = currentIndex;
				this.OnTarget();
				
				this.trusteeshipTarget = null;
				RotateTo((int)eventList [currentIndex].arrow);

			} else if (eventList [currentIndex].roleEvent == MazeRoleEvent.INVOKE_SLOWSPEED) {
				// Prop events find the prop by the name in extraStr and pass the opposing role to
				// Catched. For the self role they also play the director snapshot at 0.9.
				MazeProps props =  GameObject.Find(eventList[currentIndex].extraStr).GetComponent<MazeProps>();
				if(props != null){
					props.Catched(this.gameObject, isSelf ? this.game.p2Role : this.game.selfRole, MazeRoleEvent.INVOKE_SLOWSPEED, !isSelf, null);
					if(isSelf){
						this.game.director.PlaySnapshot(0.9f);
					}
				}
			}else if (eventList [currentIndex].roleEvent == MazeRoleEvent.INVOKE_BOMB) {
				MazeProps props =  GameObject.Find(eventList[currentIndex].extraStr).GetComponent<MazeProps>();
				if(props != null){
					props.Catched(this.gameObject, isSelf ? this.game.p2Role : this.game.selfRole, MazeRoleEvent.INVOKE_BOMB, !isSelf, null);
					if(isSelf){
						this.game.director.PlaySnapshot(0.9f);
					}
				}
			}else if (eventList [currentIndex].roleEvent == MazeRoleEvent.INVOKE_HELP) {
				MazeProps props =  GameObject.Find(eventList[currentIndex].extraStr).GetComponent<MazeProps>();
				if(props != null){
					// The help prop also receives the self role's current cell.
					props.Catched(this.gameObject, isSelf ? this.game.p2Role : this.game.selfRole, MazeRoleEvent.INVOKE_HELP, !isSelf, game.selfRole.curPoint);
				}
			}else if (eventList [currentIndex].roleEvent == MazeRoleEvent.INVOKE_VERTIGO) {
				MazeProps props =  GameObject.Find(eventList[currentIndex].extraStr).GetComponent<MazeProps>();
				if(props != null){
					props.Catched(this.gameObject, isSelf ? this.game.p2Role : this.game.selfRole, MazeRoleEvent.INVOKE_VERTIGO, !isSelf, null);
					if(isSelf){
						this.game.director.PlaySnapshot(0.9f);
					}
				}
			} else if (eventList [currentIndex].roleEvent == MazeRoleEvent.INVOKE_FLASH) {
				MazeProps props =  GameObject.Find(eventList[currentIndex].extraStr).GetComponent<MazeProps>();
				if(props != null){
					props.Catched(this.gameObject, 
					              isSelf ? this.game.p2Role : this.game.selfRole, 
					              MazeRoleEvent.INVOKE_FLASH, 
					              !isSelf, 
					              null);
					if(isSelf){
						this.game.director.PlaySnapshot(0.9f);
					}
				}
			} else if (eventList [currentIndex].roleEvent == MazeRoleEvent.INVOKE_FASTSPEED) {
				// A named prop gives 6 seconds of 1.5x speed; an event with no name gives 1
				// second.
				if(!string.IsNullOrEmpty(eventList[currentIndex].extraStr)){
					MazeProps props =  GameObject.Find(eventList[currentIndex].extraStr).GetComponent<MazeProps>();
					if(props != null){
						props.Catched(this.gameObject, isSelf ? this.game.p2Role : this.game.selfRole, MazeRoleEvent.INVOKE_FASTSPEED, !isSelf, null);
						fastTime = 6;
						if(isSelf){
							FmodAudioPlayer.CreateAudioPlayer ("event:/Game/role/Daoju jiasu", gameObject, false, transform.position);
						}
					}
				}else{
					fastTime = 1;
				}
			} else if (!activeAmanda && eventList [currentIndex].roleEvent == MazeRoleEvent.BOMB) {
				// Ignored while activeAmanda already holds. Otherwise it hides the body as DIE
				// does, but plays the bomb effect.
				FmodAudioPlayer.CreateAudioPlayer ("event:/Game/role/bobm", gameObject);
				fallbackIndex = currentIndex;
				activeAmanda = true;
				
				StopCoroutine("BlinkBody");
				
				effect_vertigo.SetActive(false);
				bodyGo.SetActive(false);
				effect_bomb.Play();
				
			} else if (!activeAmanda && eventList [currentIndex].roleEvent == MazeRoleEvent.VERTIGOIN) {
			    FmodAudioPlayer.CreateAudioPlayer ("event:/Game/role/dizzy 砸晕", gameObject);

				fallbackIndex = currentIndex;
				// Vertigo is shown by effect_vertigo being active, which UpdateMove reads as
				// STATUS_VERTIGO.
				effect_vertigo.SetActive(true);
			} else if(eventList[currentIndex].roleEvent == MazeRoleEvent.VERTIGOOUT) {
				fallbackIndex = currentIndex;
				effect_vertigo.SetActive(false);
				// Ending vertigo reports arrival at the current target.
				this.OnTarget();

			} else if(eventList[currentIndex].roleEvent == MazeRoleEvent.SLOWSPEED) {
				// Starts 6 seconds of half speed; an accepted REBORN clears it.
				slowTime = 6;
			}else if (!activeAmanda && eventList [currentIndex].roleEvent == MazeRoleEvent.FLASHIN) {
				FmodAudioPlayer.CreateAudioPlayer ("event:/Game/role/chuanyue_iN", gameObject);
				fallbackIndex = currentIndex;
				activeAmanda = true;
				// activeFlash lets a later REBORN tagged "activeFlash" restore the hidden role.
				activeFlash = true;
				
				StopCoroutine("BlinkBody");
				
				effect_vertigo.SetActive(false);
				bodyGo.SetActive(false);
				effect_flashIn.Play();
				
			}
			// WIN, EMOJI and GOLD are checked in a separate chain after the one above.
			if(eventList[currentIndex].roleEvent == MazeRoleEvent.WIN){
				isWin = true;
				posPoint = eventList[currentIndex].mazePos;
				fallbackIndex = currentIndex;
				
				RotateTo((int)eventList [currentIndex].arrow);
			}else if(eventList[currentIndex].roleEvent == MazeRoleEvent.EMOJI) {
				// extraStr holds the emoji index and extraInt the trail index. The effect path is
				// prefabs/emoji plus the index, a slash, then the trail name; for example, index 2
				// and trail 0 give prefabs/emoji2/ followed by emojisTrail[0].
				int emojiIndex = int.Parse(eventList[currentIndex].extraStr);
				int trailIndex = eventList[currentIndex].extraInt;
				FmodAudioPlayer.CreateAudioPlayer(GameRes.UI_SFX_EMOJIS[emojiIndex, trailIndex], gameObject);
				string effect = string.Format("{0}{1}/{2}", "prefabs/emoji", emojiIndex, GameRes.emojisTrail[trailIndex]);
				// Emoji go to the in-game director while the game is running, and to the finish
				// panel otherwise.
				if(game.status == MazeGame.Status.RUNNING) {
					game.director.publicEmoji(isSelf, effect);
				} else {
					game.finishPanel.publicEmoji(isSelf, effect);
				}
			}else if(eventList[currentIndex].roleEvent == MazeRoleEvent.GOLD) {
				FmodAudioPlayer.CreateAudioPlayer ("event:/UI/获取金币", gameObject);
				if(isSelf){
					// Only the self role adds to the user's gold, but the coin object is collected
					// for either role.
					GameUser.Instance().gold++;
				}
				MazeGold collect = GameObject.Find(eventList [currentIndex].extraStr).GetComponent<MazeGold>();
				collect.Collect(isSelf);
			}
		}
		
		//restore
        
		if (!activeAmanda) {
			// curPoint jumps to the new target unless the target is exactly one orthogonal step
			// away; that case is left to OnTarget on arrival. For example, curPoint (2,3) and
			// target (2,4) give 1, so curPoint waits; target (2,6) gives 3, so curPoint moves at
			// once.
			if(Mathf.Abs(posPoint.m_Row - curPoint.m_Row)
			    + Mathf.Abs(curPoint.m_Col - posPoint.m_Col) != 1) {
				curPoint = posPoint;
			}
			cachePoint = posPoint;
		}


	}
}
