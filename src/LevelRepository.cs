/*
 * Loads the level table from CSV into the static levels list, one item per data row, then sorts it
 * by level number. Each number is parsed as an invariant-culture float and truncated, so a cell
 * like "3.0" yields 3.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

//不随项目状态改变，TextAsset 只读方便使用
public class LevelRes
{
	public static List<LevelResItem> levels = new List<LevelResItem>();

    public static void Init()
	{
        List<List<string>> levelCSV = CSVReader.ReadCSVData(GameRes.LEVELS_BINARYDATA);
		//跳过第一行文本描述
        for(int i = 1; i < levelCSV.Count; i++)
		{
			LevelResItem item = new LevelResItem();
			item.level = (int)float.Parse(levelCSV[i][0], CultureInfo.InvariantCulture);
            // A cell such as "4/0/2/1" becomes segs [4, 0, 2, 1].
            string[] numStrs = levelCSV[i][1].Split('/');
			item.segs = new List<int>();
			for (int j = 0; j < numStrs.Length; j++)
			{
				item.segs.Add((int)float.Parse(numStrs[j], CultureInfo.InvariantCulture));
			}
			item.countTime = (int)float.Parse(levelCSV[i][2], CultureInfo.InvariantCulture);
			item.lifes = (int)float.Parse(levelCSV[i][3], CultureInfo.InvariantCulture);
            item.openSpendGold = (int)float.Parse(levelCSV[i][4], CultureInfo.InvariantCulture);
            item.rewardGold = (int)float.Parse(levelCSV[i][5], CultureInfo.InvariantCulture);
            item.themeIndex = (int)float.Parse(levelCSV[i][6], CultureInfo.InvariantCulture);
			levels.Add(item);
        }

        //升序排序
        levels.Sort((x, y) => { return x.level - y.level; });
	}
}

public class LevelResItem
{
	public int level;//关卡编号，非索引，1开始，0 理解为tip，跳过

	public List<int> segs;//段数，右下左上全开

	public int countTime;//倒计时秒，0为不计时

	public int lifes;//5为为包括原始被追到的（原始是否可被追到），默认按不可被追算

	public int openSpendGold; //解锁此level需要花的金币

	public int rewardGold; //有条件的情况下胜利奖励的金币

    public int themeIndex;//0草地 1沙漠型雪原
}
