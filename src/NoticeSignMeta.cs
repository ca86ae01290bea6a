using System;
using System.Collections.Generic;

//Auto-generated, do not edit!

public class NoticeSignMeta : MetaDataBase
{
	// 连续签到时间
	public int SignDays;

	// 钻石
	public int RewardDiamond;

	// 现金
	public int RewardCash;

	// 体力
	public int RewardPower;

	// 家具
	public int[] RewardFurniture;


	static Dictionary<int, NoticeSignMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<NoticeSignMeta>(path);
	}

	public static NoticeSignMeta Get(int id)
	{
		NoticeSignMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<NoticeSignMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 1;

		SignDays = int.Parse(fields[field++]);
		RewardDiamond = int.Parse(fields[field++]);
		RewardCash = int.Parse(fields[field++]);
		RewardPower = int.Parse(fields[field++]);
		RewardFurniture = new int[5];
		for (int i = 0; i < RewardFurniture.Length; i++)
		{
			RewardFurniture[i] = int.Parse(fields[field++]);
		}

		return SignDays;
	}
}
