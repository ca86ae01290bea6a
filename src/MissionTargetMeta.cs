using System;
using System.Collections.Generic;

//Auto-generated, do not edit!

public class MissionTargetMeta : MetaDataBase
{
	// 内容ID
	public int TargetId;

	// 任务目标类型
	public string TargetName;


	static Dictionary<int, MissionTargetMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<MissionTargetMeta>(path);
	}

	public static MissionTargetMeta Get(int id)
	{
		MissionTargetMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<MissionTargetMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 1;

		TargetId = int.Parse(fields[field++]);
		TargetName = fields[field++];

		return TargetId;
	}
}
