/*
 * Static table of resource paths, FMOD event paths, theme indices and prices, kept as parallel
 * arrays that callers index by position. Const entries are copied into calling code at compile
 * time, whereas the static non-readonly fields can be reassigned at run time. AchieveSystem
 * prefixes ACHIEVE_HEAD to an achievement id for its tip and plays UI_SFX_ACHIEVEMENT after a
 * grant.
 */
using UnityEngine;
using LitJson;

public class GameRes
{
	/// <summary>
	/// Plain text ids for floors, walls, props and items; anything keyed by them depends on exact
	/// spelling and case.
	/// </summary>
	public const string FLR_DARK		= "darkFloor";
	public const string FLR_LIGHT		= "lightFloor";
	public const string FLR_DUST		= "dustFloor";
	public const string FLR_GRASS		= "grassFloor";
	
	public const string WALL_WATER		= "waterWall";
	public const string WALL_STORE		= "storeWall";
	public const string WALL_STORE1		= "storeWall1";
	public const string WALL_TREE		= "treeWall";
	public const string WALL_TREE1		= "treeWall1";
	public const string WALL_TREE2		= "treeWall2";
	public const string WALL_TOWER		= "towerWall";
	public const string WALL_TOWER1		= "towerWall1";
	public const string WALL_BOILER		= "boilerWall";
	public const string WALL_GRILLE		= "grilleWall";
	public const string WALL_GRILLE1	= "grilleWall1";	
	public const string WALL_FOUNTAIN	= "fountainWall";
	public const string WALL_DOOR		= "doorWall";
	public const string TARGET			= "target";
	
	public const string FLR_SPIKEWEED	= "spikeweedFloor";
	public const string WALL_EJECTOR	= "ejectorWall";
	public const string WALL_SWITCH		= "switchWall";
	public const string WALL_TURN		= "turnWall";
	
	public const string FLR_SLOW		= "slowFloor";
	
	public const string FLR_WOOD		= "woodFloor";
	public const string FLR_REBORN		= "rebornFloor";
	public const string FLR_FIRE		= "fireFloor";
	
	public const string WALL_VSPIKEWEED	= "vSpikeweedWall";
	public const string WALL_VSPIKEWEED1= "vSpikeweedWall1";
	public const string WALL_VSPIKEWEED2= "vSpikeweedWall2";
	public const string FLR_FAST		= "fastFloor";
	
	public const string PROPS_VERTIGO	= "vertigoProps";
	public const string PROPS_SLOW		= "slowProps";
	public const string PROPS_BOMB		= "bombProps";
	public const string PROPS_FLASH		= "flashProps";
	public const string PROPS_FAST		= "fastProps";
	public const string PROPS_HELP		= "helpProps";
	
	public const string SENTRY_CUBE		= "cubeSentry";
	public const string GOLD			= "gold";
	
	public const string Theme_HEAD		= "prefabs/env";
	public const string SEGMENT_HEAD	= "prefabs/segs/seg";
	public const int SEGMENT_BEGAN_HEAD	= 1000;
	public const int SEGMENT_END_HEAD	= 2000;
	public const int SEGMENT_ENV_HEAD	= 3000;
	public const int SEGMENT_ENV_NUM	= 10;
	public const int SEGMENT_GUIDE_HEAD	= 1100;
	//角色模型
	public const string ROLE_HEAD		= "prefabs/roles/";
	public const string ROLE_THUMB_HEAD	= "rolesThumb/";
	public const string ROLE_SELFFLAG	= "prefabs/ui/role_wiget";
	public const string ROLE_SPEEDDOWN	= "prefabs/ui/role_speedDown";
	public const string ROLE_ANIM_DOWN	= "anim/game/role/role_down";
	
	public const string ROLE_RANDOM		= "random_role";
	
	//二进制数据
	public const string MULTI_BINARYDATA= "binaryData/multi";
	public const string LEVELS_BINARYDATA= "binaryData/levels";
	public const string ROLE_BINARYDATA	= "binaryData/roles";
	
	/// <summary>
	/// THEME_BUILDHEAD and THEME_BUILD_RANDOM are static, not const, so they can be changed at run
	/// time and every reader sees the new value.
	/// </summary>
	public static string THEME_BUILDHEAD	= "prefabs/build/build_";
	public static string THEME_BUILD_RANDOM	= "prefabs/build/build_random";

	public const string THEME_ENV		= "AddEnv";
	
	public const string EMOJI_HEAD		= "prefabs/emoji";
	//表情
	public const string EMOJI_HAPPY		= "emoji_happy";
	public const string EMOJI_CRY		= "emoji_cry";
	public const string EMOJI_ANGRY		= "emoji_angry";
	public const string EMOJI_SMILE		= "emoji_smile";
	public const string EMOJI_EMBARRASSED	= "emoji_embarrassed";
	//本地化
	public const string UI_LOCALIZATION	= "binaryData/localization";
	//游戏界面提示框
	public const string UI_DIALOG		= "prefabs/ui/DialogPanel";
	public const string UI_WAITING		= "prefabs/ui/WaitingPanel";
	public const string UI_WAITPLAYER	= "prefabs/ui/WaitPlayer";
	public const string UI_ACHIEVETIP	= "prefabs/ui/TipPanel";
	public const string UI_GOLDFLY		= "prefabs/ui/goldFly";
	public const string UI_GIFTPANEL	= "prefabs/ui/GiftPanel";
	
	public const string Theme_UI3D_HEAD	= "prefabs/ui";
	public const string UI_FORWARDTIPS	= "prefabs/ui/forwardTips";
	/// <summary>
	/// File names only, with no directory; where they are stored is up to the caller.
	/// </summary>
	public const string SHARE_FILE		= "preshare.png";
	public const string SNAPSHOT_FILE	= "share.png";
	
	//音乐音效
	public const string UI_SFX_BUTTON	= "event:/UI/button";
	public const string UI_SFX_ACHIEVEMENT= "event:/UI/达成成就";
	public const string UI_SFX_SELECT	= "event:/UI/select 选择角色";
	public const string UI_SFX_WIN		= "event:/UI/win 胜利";
	public const string UI_SFX_DRAW		= "event:/UI/draw 打平";
	public const string UI_SFX_GAMEOVER	= "event:/UI/loss 失败";
	public const string UI_SFX_COUNT	= "event:/UI/countdown 倒计时";
	public const string UI_SFX_GETCROWN	= "event:/UI/获取皇冠";
	
	public const string UI_SFX_MATCHING= "event:/UI/VS_角色翻滚";
	public const string UI_SFX_BUSINESS	= "event:/UI/menu ui_business";
	public const string UI_SFX_GETCOIN	= "event:/UI/获取金币";
	public const string UI_SFX_SAVECOIN	= "event:/UI/savecoin 金币收集";
	public const string UI_SFX_NEWROLE	= "event:/UI/解锁新角色";
	public const string UI_GAME_CAIDAI	= "event:/UI/fireworks 烟花";
	public const string UI_SFX_SCOREPOP	= "event:/比分";
	
	public const string UI_SFX_PROP_IN	= "event:/Game/env/生成道具";
	public const string UI_SFX_PROP_CATCH= "event:/Game/role/getups 捡道具";
	public const string UI_SFX_PROP_UP	= "event:/Game/role/道具旋转";
	public const string UI_SFX_PROP_DOWN= "event:/Game/role/道具飞过砸中";
	public const string UI_SFX_DROP		= "event:/Game/role/drop down";
	public const string UI_SFX_DIZZY	= "event:/Game/role/dizzy 砸晕";
	public const string UI_SFX_BOMB		= "event:/Game/role/bobm";
	public const string UI_SFX_DEAD		= "event:/Game/role/dead";
	public const string UI_SFX_FAST		= "event:/Game/role/Daoju jiasu";
	public const string UI_SFX_CHUANYUE_IN= "event:/Game/role/chuanyue_iN";
	public const string UI_SFX_CHUANYUE_OUT= "event:/Game/role/chuanyeu_OUT";
	public const string UI_SFX_SENTRY_CUBE="event:/Game/env/stone fx";
	public const string UI_GAME_WATER	= "event:/Game/env/water";
	
	public const string UI_SFX_EMOJI_HAPPY	= "event:/UI/表情_happy";
	public const string UI_SFX_EMOJI_CRY	= "event:/UI/表情_cry";
	public const string UI_SFX_EMOJI_ANGRY	= "event:/UI/表情_angry";
	public const string UI_SFX_EMOJI_SMILE	= "event:/UI/表情_smile";
	public const string UI_SFX_EMOJI_EMBARRASSED	= "event:/UI/表情_awkward";
	
	/// <summary>
	/// Same five emojis as the UI set above, in the same order, grouped per event folder for the
	/// rows of UI_SFX_EMOJIS.
	/// </summary>
	public const string UI_SFX_DOGE_HAPPY	= "event:/corge/happy";
	public const string UI_SFX_DOGE_CRY		= "event:/corge/cry";
	public const string UI_SFX_DOGE_ANGRY	= "event:/corge/angry";
	public const string UI_SFX_DOGE_SMILE	= "event:/corge/smile";
	public const string UI_SFX_DOGE_EMBARRASSED	= "event:/corge/awkward";
	
	public const string UI_SFX_PHARAOH_HAPPY	= "event:/anubis/happy";
	public const string UI_SFX_PHARAOH_CRY	= "event:/anubis/cry";
	public const string UI_SFX_PHARAOH_ANGRY	= "event:/anubis/angry";
	public const string UI_SFX_PHARAOH_SMILE	= "event:/anubis/smile";
	public const string UI_SFX_PHARAOH_EMBARRASSED	= "event:/anubis/awkward";
	
	/// <summary>
	/// AchieveSystem passes ACHIEVE_HEAD plus the achievement id, for example "achievement/NewGuy",
	/// to TipPanel.ShowTip.
	/// </summary>
	public const string ACHIEVE_HEAD	= "achievement/";

	/// <summary>
	/// Theme indices 0 to 5 select entries of themeBkgColor, BuilderSellOrder lists every theme
	/// once, and BuilderSellGold matches that count. These ints are static fields, not const, so
	/// they can be changed at run time.
	/// </summary>
	public static int THEME_GREEN      = 0;
	public static int THEME_DARK       = 1;
	public static int THEME_SNOW       = 2;
	public static int THEME_DESERT     = 3;
	public static int THEME_XMAS       = 4;
	public static int THEME_DEEPSEA    = 5;
	
	/// <summary>
	/// Six colours, one per theme index. Components are divided by 255 because Color takes 0 to 1
	/// values, e.g. 75/255 is about 0.294, and alpha defaults to 1. Index 1 is plain black.
	/// </summary>
	public static Color[] themeBkgColor = { new Color(75.0f / 255.0f,220.0f / 255.0f,254.0f / 255.0f), //green
											Color.black,
											new Color(97.0f / 255.0f,164.0f / 255.0f ,224.0f/255.0f),
											new Color(253.0f / 255.0f , 243.0f/255.0f,164.0f/255.0f),
											new Color(199.0f/255.0f,251.0f/255.0f,223.0f / 255.0f),
											new Color(22.0f / 255.0f , 58.0f/ 255.0f , 108.0f/255.0f)
                                         };
	
	/// <summary>
	/// Lists all six theme indices once, in an order that differs from their values: position 1
	/// holds THEME_DESERT (3) and position 3 holds THEME_DARK (1).
	/// </summary>
	public static int[] BuilderSellOrder 	= {
												THEME_GREEN, 
												THEME_DESERT, 
												THEME_SNOW, 
												THEME_DARK, 
												THEME_XMAS, 
												THEME_DEEPSEA
											  };
	
	/// <summary>
	/// Six prices, all 500; reading them by theme index or by sell-order position gives the same
	/// result while they are equal.
	/// </summary>
	public static int[] BuilderSellGold 	= {
												500,
												500,
												500,
												500,
												500,
												500
	                                          };
	
	/// <summary>
	/// Four prices, one fewer than emojisTrail's five entries, and equal to the number of rows in
	/// UI_SFX_EMOJIS.
	/// </summary>
	public static int[] EmojiSellGold 		= {
												500,
												500,
												500,
												500
	                                          };
	
	/// <summary>
	/// Emoji ids in the order happy, cry, angry, smile, embarrassed, matching the column order of
	/// UI_SFX_EMOJIS.
	/// </summary>
	public static string[] emojisTrail 		= {
									EMOJI_HAPPY, 
									EMOJI_CRY, 
									EMOJI_ANGRY, 
									EMOJI_SMILE,
									EMOJI_EMBARRASSED 
	                               };
	
	/// <summary>
	/// A 4 by 5 table read as [row, column]: each row is one set of events and each column one
	/// emoji in emojisTrail order. Rows 0 and 2 hold the same events, and e.g. [1, 2] is
	/// UI_SFX_DOGE_ANGRY.
	/// </summary>
	public static string[,] UI_SFX_EMOJIS	=  {
										{
											UI_SFX_EMOJI_HAPPY, 
											UI_SFX_EMOJI_CRY, 
											UI_SFX_EMOJI_ANGRY, 
											UI_SFX_EMOJI_SMILE,
											UI_SFX_EMOJI_EMBARRASSED
										},
										{
											UI_SFX_DOGE_HAPPY, 
											UI_SFX_DOGE_CRY, 
											UI_SFX_DOGE_ANGRY, 
											UI_SFX_DOGE_SMILE,
											UI_SFX_DOGE_EMBARRASSED
										},
										{
											UI_SFX_EMOJI_HAPPY, 
											UI_SFX_EMOJI_CRY, 
											UI_SFX_EMOJI_ANGRY, 
											UI_SFX_EMOJI_SMILE,
											UI_SFX_EMOJI_EMBARRASSED
										},
										{
											UI_SFX_PHARAOH_HAPPY, 
											UI_SFX_PHARAOH_CRY, 
											UI_SFX_PHARAOH_ANGRY, 
											UI_SFX_PHARAOH_SMILE,
											UI_SFX_PHARAOH_EMBARRASSED
										}
	                                 };
	
	/// <summary>
	/// Twelve entries, one per id constant in AchieveSystem. The gold actually granted comes from
	/// the literal rewards passed in AchieveSystem's panel checks, such as 30 for NewGuy and 500
	/// for HundredCup, not from this array.
	/// </summary>
	public static int[] achieveReward 	= {
											30,
											30,
											30,
											30,
											30,
											30,
											30,
											30,
											10,
											30,
											10,
											10
	                                      };
}
