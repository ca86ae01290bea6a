/*
 * Builds an id-keyed table from a text asset by having a fresh subclass instance parse each
 * non-empty line and return its key; any failure, such as a duplicate id, logs the line count and
 * returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MetaDataBase
{
	public MetaDataBase()
	{
	}

	public virtual int LoadText(string line)
	{
		return 0;
	}

	public static Dictionary<int, T> LoadTextTable<T>(string path)  where T : MetaDataBase, new()
	{
		int index = 0;
		try
		{
			using (var res = StreamingAssetsManager.GetAsset(path))
			{
				// Spins until the load completes, blocking the caller.
				while(!res.isDone)
				{
				}
				
				Dictionary<int, T> dict = new Dictionary<int, T>();
				foreach (var line in res.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				{
					++index;
					T meta = new T();
					int id = meta.LoadText(line);
					dict.Add(id, meta);
				}
				return dict;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError(string.Format("读表出错 行：{0} 文件：{1}", index, path));
			Debug.LogError(e);
		}
		return null;
	}
}
