using System;
using System.Collections.Generic;

//Auto-generated, do not edit!

public class ShopConvertMeta : MetaDataBase
{
	// 商品ID
	public int GoodsId;

	// 商品类型
	public int GoodsType;

	// 商品数量
	public int GoodsNum;

	// 钻石消耗
	public int ConsumeDiamonds;

	// 排序号
	public int OrderBy;


	static Dictionary<int, ShopConvertMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<ShopConvertMeta>(path);
	}

	public static ShopConvertMeta Get(int id)
	{
		ShopConvertMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<ShopConvertMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 1;

		GoodsId = int.Parse(fields[field++]);
		GoodsType = int.Parse(fields[field++]);
		GoodsNum = int.Parse(fields[field++]);
		ConsumeDiamonds = int.Parse(fields[field++]);
		OrderBy = int.Parse(fields[field++]);

		return GoodsId;
	}
}
