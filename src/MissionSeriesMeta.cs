using System;
using System.Collections.Generic;
using System.Linq;

//Auto-generated, do not edit!

public class MissionSeriesMeta : MetaDataBase
{
	// 系列ID
	public int MissionSeriesId;

	// 系列奖励钻石
	public int SeriesDiamondNum;

	// 系列奖励现金
	public int SeriesCashNum;

	// 系列奖励体力
	public int SeriesPowerNum;

	// 系列奖励家具
	public int[] SeriesFurnitureId;

	// 数组,系列中的剧本ID
	public int[] MissionId;


	static Dictionary<int, MissionSeriesMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<MissionSeriesMeta>(path);
	}

	public static MissionSeriesMeta Get(int id)
	{
		MissionSeriesMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<MissionSeriesMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 1;

		MissionSeriesId = int.Parse(fields[field++]);
		SeriesDiamondNum = int.Parse(fields[field++]);
		SeriesCashNum = int.Parse(fields[field++]);
		SeriesPowerNum = int.Parse(fields[field++]);
		SeriesFurnitureId = fields[field++].Split(new char[]{',' }).Select(int.Parse).ToArray();
		MissionId = fields[field++].Split(new char[]{',' }).Select(int.Parse).ToArray();

		return MissionSeriesId;
	}
}
