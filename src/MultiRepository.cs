/*
 * Loads the multiplayer segment table from CSV into allSegs, one list per column. The header row's
 * cell count fixes how many lists exist. Each non-empty cell below it becomes an item whose level
 * is its column index and whose segs are its slash-separated numbers truncated to int. For
 * example, "2/0/1/3" in column 4 appends level 4 with segs [2, 0, 1, 3] to allSegs[4].
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class MultiRes
{
    public static List<List<MultiResItem>> allSegs = new List<List<MultiResItem>>();

    public static void Init()
	{
        List<List<string>> multiCSV = CSVReader.ReadCSVData(GameRes.MULTI_BINARYDATA);
        //第一行描述
        for (int j = 0; j < multiCSV[0].Count; j++)
        {
            allSegs.Add(new List<MultiResItem>());
        }
        //跳过第一行文本描述,计数从1开始
        for (int i = 1; i < multiCSV.Count; i++)
        {
            // A data row must not have more cells than the header, since each column indexes
            // allSegs directly. Empty cells are skipped.
            for (int j = 0; j < multiCSV[i].Count; j++)
            {
                if (!string.IsNullOrEmpty(multiCSV[i][j]))
                {
                    MultiResItem item = new MultiResItem();
                    item.level = j;
                    string[] numStrs = multiCSV[i][j].Split('/');
                    item.segs = new List<int>();
                    for (int k = 0; k < numStrs.Length; k++)
                    {
                        item.segs.Add((int)float.Parse(numStrs[k], CultureInfo.InvariantCulture));
                    }
                    allSegs[j].Add(item);
                }
            }
        }
    }
}

public class MultiResItem
{
    public int level;//索引 0 -1 随机最多7
    public List<int> segs;//右下左上
}
