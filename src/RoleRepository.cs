/*
 * Loads the role table from CSV into the static roles list and offers FreeList, which picks one
 * random free role. The columns are ID, numeric spend type, money price, gold price, gift flag,
 * then the iOS and Android product IDs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

//不随项目状态改变，TextAsset 只读方便使用
public sealed class RolesRes
{
	public static List<RoleResItem> roles = new List<RoleResItem>();


	static public void Init()
	{
        List<List<string>> roleCSV = CSVReader.ReadCSVData(GameRes.ROLE_BINARYDATA);

		//跳过第一行文本描述
        for(int i = 1; i < roleCSV.Count; i++)
		{
			RoleResItem item = new RoleResItem();
			item.roleId = roleCSV[i][0];
            // The number maps onto the enum in declaration order, so "2.0" gives MONEY.
            item.spendType = (RoleResItem.SpendType)(int)float.Parse(roleCSV[i][1], CultureInfo.InvariantCulture);
			item.spendMoney = float.Parse(roleCSV[i][2], CultureInfo.InvariantCulture);
			item.spendGold = float.Parse(roleCSV[i][3], CultureInfo.InvariantCulture);
			// isGift is true only when the cell text is exactly "0.0"; "0" gives false.
			item.isGift = roleCSV[i][4] == "0.0";
            item.iosPayID = roleCSV[i][5];
            item.androidPayID = roleCSV[i][6];
			roles.Add(item);
		}
	}

	static public List<string> FreeList()
	{
		List<string> list = new List<string>();
		for(int i = 0; i < roles.Count; i++)
		{
            if (roles[i].spendType == RoleResItem.SpendType.FREE)
            {
                list.Add(roles[i].roleId);
            }
		}
		// Reseeding Unity's global generator here affects every later Random call in the game.
		UnityEngine.Random.InitState(Mathf.Abs(Guid.NewGuid().GetHashCode()) + (int)(System.DateTime.Now.Ticks % 1000000 / 100));
		// Random entries are removed until one is left. With no free roles the list stays empty,
		// and OriginFill reads index 0 of it.
		while(list.Count > 1)
		{
			list.RemoveAt(UnityEngine.Random.Range(0, list.Count));
		}
		return list;
	}


	
}

public class RoleResItem
{
    public enum SpendType
    {
        FREE,
        GOLD,
        MONEY
    }

    //道具类型
	public string roleId;

    //花费类型
    public SpendType spendType;

    //默认用金币解及钱买
	public float spendGold;

    //默认后面写了money
	public float spendMoney;
	
	//true is gift can trigger special achieve
	public bool isGift;

    //计费点,iOS|Android
    public string iosPayID;
    public string androidPayID;
}
