using System;
using System.Collections.Generic;

//Auto-generated, do not edit!

public class NoticeFirstRechargeMeta : MetaDataBase
{
	// 档次序列
	public int NoticFirstRechargeId;

	// 额外钻石
	public int RewardDiamond;

	// 额外现金
	public int RewardCash;

	// 额外体力
	public int RewardPower;

	// 额外家具
	string RewardFurnitureStr;
	public int[] RewardFurniture;


	static Dictionary<int, NoticeFirstRechargeMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<NoticeFirstRechargeMeta>(path);
	}

	public static NoticeFirstRechargeMeta Get(int id)
	{
		NoticeFirstRechargeMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<NoticeFirstRechargeMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 1;

		NoticFirstRechargeId = int.Parse(fields[field++]);
		RewardDiamond = int.Parse(fields[field++]);
		RewardCash = int.Parse(fields[field++]);
		RewardPower = int.Parse(fields[field++]);
		RewardFurnitureStr = fields[field++];
		RewardFurniture = new int[6];
		//Parse array
		string[] strArray = RewardFurnitureStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		if (strArray.Length > RewardFurniture.Length)
			RewardFurniture = new int[strArray.Length];
		for (int i = 0; i < strArray.Length; ++i)
		{
			RewardFurniture[i] = int.Parse(strArray[i]);
		}

		return NoticFirstRechargeId;
	}
}
