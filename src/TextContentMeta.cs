using System;
using System.Collections.Generic;

//Auto-generated, do not edit!

public class TextContentMeta : MetaDataBase
{
	// 内容ID
	public int TextId;

	// 文本内容
	public string TextContent;

	// 内容类型
	public int TextType;


	static Dictionary<int, TextContentMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<TextContentMeta>(path);
	}

	public static TextContentMeta Get(int id)
	{
		TextContentMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<TextContentMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 1;

		TextId = int.Parse(fields[field++]);
		TextContent = fields[field++];
		TextType = int.Parse(fields[field++]);

		return TextId;
	}

    public static string GetText(int id)
    {
        TextContentMeta meta = Get(id);
        return meta != null ? meta.TextContent : string.Empty;
    }
}
