using System;
using System.Collections.Generic;
using System.Globalization;

//Auto-generated, do not edit!

public class ShopRechargeMeta : MetaDataBase
{
	// 档次ID
	public int GoodsId;

	// 商品价格
	public float Price;

	// 钻石数量
	public int Diamonds;

	// 额外赠送钻石
	public int AddedGive;

	// 额外赠送比例
	public string AddedRatio;

	// 商品标签
	public int GoodsTag;

	// googleplay ID
	public string GoogleplayId;

	// appStore ID
	public string AppStoreId;

	// unity ID
	public string UnityId;

	// 排序号
	public int OrderBy;


	static Dictionary<int, ShopRechargeMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<ShopRechargeMeta>(path);
	}

	public static ShopRechargeMeta Get(int id)
	{
		ShopRechargeMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<ShopRechargeMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 1;

		GoodsId = int.Parse(fields[field++]);
		Price = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		Diamonds = int.Parse(fields[field++]);
		AddedGive = int.Parse(fields[field++]);
		AddedRatio = fields[field++];
		GoodsTag = int.Parse(fields[field++]);
		GoogleplayId = fields[field++];
		AppStoreId = fields[field++];
		UnityId = fields[field++];
		OrderBy = int.Parse(fields[field++]);

		return GoodsId;
	}
}
