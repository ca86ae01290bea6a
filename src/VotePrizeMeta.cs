using System;
using System.Collections.Generic;

//Auto-generated, do not edit!

public class VotePrizeMeta : MetaDataBase
{
	// 奖励ID
	public int VotePrizeId;

	// 4星钻石数量
	public int Star4DiamondNum;

	// 4星现金数量
	public int Star4CashNum;

	// 4星体力数量
	public int Star4PowerNum;

	// 5星钻石数量
	public int Star5DiamondNum;

	// 5星现金数量
	public int Star5CashNum;

	// 5星体力数量
	public int Star5PowerNum;


	static Dictionary<int, VotePrizeMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<VotePrizeMeta>(path);
	}

	public static VotePrizeMeta Get(int id)
	{
		VotePrizeMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<VotePrizeMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 1;

		VotePrizeId = int.Parse(fields[field++]);
		Star4DiamondNum = int.Parse(fields[field++]);
		Star4CashNum = int.Parse(fields[field++]);
		Star4PowerNum = int.Parse(fields[field++]);
		Star5DiamondNum = int.Parse(fields[field++]);
		Star5CashNum = int.Parse(fields[field++]);
		Star5PowerNum = int.Parse(fields[field++]);

		return VotePrizeId;
	}
}
