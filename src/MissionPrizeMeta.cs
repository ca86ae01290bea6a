using System;
using System.Collections.Generic;
using System.Linq;

//Auto-generated, do not edit!

public class MissionPrizeMeta : MetaDataBase
{
	// 奖励ID
	public int MissionPrizeId;

	// 钻石数量
	public int DiamondNum;

	// 现金数量
	public int CashNum;

	// 体力数量
	public int PowerNum;

	// 家具
	public int[] FurnitureId;


	static Dictionary<int, MissionPrizeMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<MissionPrizeMeta>(path);
	}

	public static MissionPrizeMeta Get(int id)
	{
		MissionPrizeMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<MissionPrizeMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 1;

		MissionPrizeId = int.Parse(fields[field++]);
		DiamondNum = int.Parse(fields[field++]);
		CashNum = int.Parse(fields[field++]);
		PowerNum = int.Parse(fields[field++]);
		FurnitureId = fields[field++].Split(new char[]{',' }).Select(int.Parse).ToArray();

		return MissionPrizeId;
	}
}
