using System;
using System.Collections.Generic;

//Auto-generated, do not edit!

public class MissionTypeMeta : MetaDataBase
{
	// 类型ID
	public int TypeId;

	// 对应条件ID
	public int TargetNameId;

	// 图标路径
	public string MissionIcon;


	static Dictionary<int, MissionTypeMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<MissionTypeMeta>(path);
	}

	public static MissionTypeMeta Get(int id)
	{
		MissionTypeMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<MissionTypeMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 1;

		TypeId = int.Parse(fields[field++]);
		TargetNameId = int.Parse(fields[field++]);
		MissionIcon = fields[field++];

		return TypeId;
	}
}
