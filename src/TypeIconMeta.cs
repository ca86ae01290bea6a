using System;
using System.Collections.Generic;
using System.Linq;

//Auto-generated, do not edit!

public class TypeIconMeta : MetaDataBase
{
	public class TypeIconSlot
	{
		public int TypeIconId;
		public int PremiseIconId;
		public int[] TypesId;
	}

	// 任务ID
	public int MissionId;

	// 对应场景
	public string MissionScene;

	public Dictionary<int, TypeIconSlot> Slot;

	static Dictionary<int, TypeIconMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<TypeIconMeta>(path);
	}

	public static TypeIconMeta GetFirstScene(string scene)
	{
		TypeIconMeta data = null;

		if (s_dict != null)
		{
			foreach(var meta in s_dict)
			{
				if (meta.Value.MissionScene == scene)
				{
					return meta.Value;
				}
			}
		}

		return data;
	}

	public static IEnumerable<TypeIconMeta> GetAll()
	{
		return s_dict.Values;
	}

	public override int LoadText(string line)
	{
		string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		int field = 1;

		MissionId = int.Parse(fields[field++]);
		MissionScene = fields[field++];

		Slot = new Dictionary<int, TypeIconSlot>();
		while (field < fields.Length)
		{
			TypeIconSlot slot = new TypeIconSlot();
			slot.TypeIconId = int.Parse(fields[field++]);
			slot.PremiseIconId = int.Parse(fields[field++]);
			slot.TypesId = fields[field++].
				Split(new char[] { ',' }).Select(int.Parse).ToArray();
			if (slot.TypeIconId > 0)
			{
				Slot.Add(slot.TypeIconId, slot);
			}
		}

		return MissionId;
	}

	public TypeIconSlot GetSlot(int id)
	{
		TypeIconSlot slot = null;

		Slot.TryGetValue(id, out slot);
		
		return slot;
	}

	// Slot是否可选, 200以下的槽是必选
	public static bool IsSlotOptional(int id)
	{
		return id >= 200;
	}
}
