/*
 * Loads a file from a local cache under persistentDataPath when it exists, and otherwise from its
 * URL. The SaveCache overloads write downloaded bytes to that same path. Neither overload ever
 * replaces an existing file.
 */
using UnityEngine;
using System.IO;
using XLua;

[Hotfix]
public class WWWFileCache
{
    public static WWW LoadFromCacheOrDownload(string url, string localPath)
    {
        // localPath may include subfolders, which SaveCache creates.
        string path = Application.persistentDataPath + "/" + localPath;
        if (File.Exists(path))             //如果存在
        {
            return new WWW("file://" + path);  //本地获取
        }
        else                             //如果不存在      
        {
            return new WWW(url);            //那么重新下载
        }
    }

    public static void SaveCache(string localPath, byte[] bytes)
    {
        if (bytes != null)
        {
            string path = Application.persistentDataPath + "/" + localPath;
            // Creates any missing parent folders. Null bytes are skipped, and an existing file is
            // left as it is.
            Directory.CreateDirectory(Path.GetDirectoryName(path));   //创建文件夹
            if (!File.Exists(path))    //是否存在文件
            {
                File.WriteAllBytes(path, bytes); //存下来
            }
        }
    }
    public static void SaveCache(string localPath, WWW www)
    {
        // Nothing is written until the request is done, nor when it failed.
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            string path = Application.persistentDataPath + "/" + localPath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));   //创建文件夹
            if (!File.Exists(path))    //是否存在文件
            {
                File.WriteAllBytes(path, www.bytes); //存下来
            }
        }
    }
}
