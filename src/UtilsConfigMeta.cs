using System;
using System.Collections.Generic;
using System.Globalization;

//Auto-generated, do not edit!

public class UtilsConfigMeta : MetaDataBase
{
	// 字段ID
	public int ID;

	// 现金初始值
	public int InitCash;

	// 钻石初始值
	public int InitDiamond;

	// 体力初始值
	public int InitPower;

	// 等级上限
	public int LevelLimit;

	// 体力上限
	public int PowerLimit;

	// 好友上限
	public int FriendLimit;

	// 星级上限
	public int StarLimit;

	// 获取神秘代码个数
	public int GainNum;

	// 个位剧名称数
	public int NewTime;

	// 达成点
	public int FinishScores;

	// 5星概率
	public float Star5Ratio;

	// 重置任务个数
	public int RefreshNum;

	// 不可同时剧纸牌数
	public int NoSameNum;

	// 必选纸牌概率
	public float RequiredRatio;

	// 可选纸牌概率
	public float OptionalRatio;

	// 必选纸牌类型
	public int RequiredIndex;

	// 可选纸牌类型
	public int OptionalIndex;

	// 必选增减系数下限
	public float RequiredLowLimit;

	// 必选增减系数上限
	public float RequiredHighLimit;

	// 可选增减系数下限
	public float OptionalLowLimit;

	// 可选增减系数上限
	public float OptionalHighLimit;

	// 必选增减绝对值
	public float RequiredAdded;

	// 可选增减绝对值
	public float OptionalAdded;

	// 投票得到的点数
	public float VoteAddScores;

	// 核心影响力系数
	public float ValuePara;

	// 好评上限
	public int VoteHighLimit;

	// 投票消耗体力次数
	public int VotePowerTimes;

	// 投票消耗体力点数
	public int VotePowerNums;

	// 月度卡价格
	public int MonthPrice;

	// 初始星级
	public float InitStars;

	// 计算星级系数
	public float StarPara;

	// 元数据检测版本号
	public long MetaVer;


	static Dictionary<int, UtilsConfigMeta> s_dict = null;

	public static void Reload(string path)
	{
		s_dict = LoadTextTable<UtilsConfigMeta>(path);
	}

	public static UtilsConfigMeta Get(int id)
	{
		UtilsConfigMeta data = null;

		if (s_dict != null)
		{
			s_dict.TryGetValue(id, out data);
		}

		return data;
	}
    public static IEnumerable<UtilsConfigMeta> GetAll()
    {
        return s_dict.Values;
    }
    public override int LoadText(string line)
	{
		string[] fields = line.Split('\t');
		int field = 0;

		ID = int.Parse(fields[field++]);
		InitCash = int.Parse(fields[field++]);
		InitDiamond = int.Parse(fields[field++]);
		InitPower = int.Parse(fields[field++]);
		LevelLimit = int.Parse(fields[field++]);
		PowerLimit = int.Parse(fields[field++]);
		FriendLimit = int.Parse(fields[field++]);
		StarLimit = int.Parse(fields[field++]);
		GainNum = int.Parse(fields[field++]);
		NewTime = int.Parse(fields[field++]);
		FinishScores = int.Parse(fields[field++]);
		Star5Ratio = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		RefreshNum = int.Parse(fields[field++]);
		NoSameNum = int.Parse(fields[field++]);
		RequiredRatio = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		OptionalRatio = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		RequiredIndex = int.Parse(fields[field++]);
		OptionalIndex = int.Parse(fields[field++]);
		RequiredLowLimit = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		RequiredHighLimit = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		OptionalLowLimit = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		OptionalHighLimit = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		RequiredAdded = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		OptionalAdded = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		VoteAddScores = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		ValuePara = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		VoteHighLimit = int.Parse(fields[field++]);
		VotePowerTimes = int.Parse(fields[field++]);
		VotePowerNums = int.Parse(fields[field++]);
		MonthPrice = int.Parse(fields[field++]);
		InitStars = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		StarPara = float.Parse(fields[field++], CultureInfo.InvariantCulture);
		MetaVer = long.Parse(fields[field++]);

		return ID;
	}
}
