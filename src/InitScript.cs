/*
 * Runs one-time startup. Later calls return at once through alreadyInit. Startup sets touch, frame
 * rate and random seed, then starts the native plugins, storage, localization, the CSV-backed
 * tables and audio. On Android it also registers purchasable product IDs. Order matters:
 * RolesRes.Init must come before the Android loop that reads RolesRes.roles.
 */
using UnityEngine;
using System;
using com.vector;

public class InitScript
{
	static private bool alreadyInit = false;
	public static bool isRemoveAds = false;

    static public void InitAll()
	{
		if (alreadyInit)
		{
			return;
		}
		alreadyInit = true;

		Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;
        // The seed adds a GUID hash to the current tick count reduced to the range 0..9999, so
        // launches get different random sequences.
        UnityEngine.Random.InitState(Mathf.Abs(Guid.NewGuid().GetHashCode()) + (int)(System.DateTime.Now.Ticks % 1000000 / 100));

        //云外部一次就够
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            FBHelper.Init();
        }
        // Storage is keyed with the value the native hashing call returns for this string.
        Storage.Init(VectorNative.invokeNative((int)VectorNative.Method.VectorMD5, "STORAGE_SALT_PLACEHOLDER"));
        // The native side reports removed ads as the string "true"; in that case the banner is
        // hidden.
        isRemoveAds = VectorNative.invokeNative((int)VectorNative.Method.IsMZADS, "") == "true";
        if (isRemoveAds)
        {
            MetaUnity.invokeMeta((int)MetaUnity.Method.HideBanner);
        }

        //本地化保存
        Localization.Init();

        //方便资源管理，以CS脚本加载数据形式
        RolesRes.Init();
        LevelRes.Init();
        MultiRes.Init();

        FmodAudioSystem.Init();

        //设置内购商品,未付钱之前pay sdk都会报错
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //Do not use VectorNative Invoke Native when ios pay uncomplete!!! It will cause dead time loop.
        }
        else if (Application.platform == RuntimePlatform.Android)
        {

            // The pay setup string starts with a fixed product ID and appends the Android ID of
            // each MONEY role after a '|'. For example, two such roles give
            // "mzonline_noads|idA|idB".
            string extraInfoStr = "mzonline_noads";
            for (int i = 0; i < RolesRes.roles.Count; i++)
            {
                if (RolesRes.roles[i].spendType == RoleResItem.SpendType.MONEY)
                {
                    extraInfoStr = string.Format("{0}|{1}", extraInfoStr, RolesRes.roles[i].androidPayID);
                }
            }
            VectorNative.invokeNative((int)VectorNative.Method.InitPay, extraInfoStr);
        }
    }

    //注意全部vector event里的插件方法会检查，此标志位如果不对应需要调整，一般比项目里顺序编码大1
    static public int versionCode = 14;
}
