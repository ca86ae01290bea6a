using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using System.Security.Cryptography;

public class StreamingAssetsManager : MonoBehaviour {
    #region MemberValue

    public delegate void OnUpdateEvent(UpdateEventType e, int downloadCount, int totalCount);

    public enum UpdateEventType {
        ALREADY_UP_TO_DATE,
        UPDATE_START,
        UPDATE_PROGRESS,
        UPDATE_FINISH,
        UPDATE_ERROR,
        BIG_UPDATE,
    }

    [System.Serializable]
    public class VersionManifest {
        public string webServerUrl;
        public string webServerTestUrl;
        public string resourceBaseUrl;
        public string resourceBaseTestUrl;
        public string PackageUrl;
        public string PackageTestUrl;
        public string RemoteVersionUrl;
        public string RemoteVersionTestUrl;
        public string RemoteProjectUrl;
        public string RemoteTestProjectUrl;
        public string BigUpdateIosUrl;
        public string BigUpdateAndroidUrl;
        public string version;
    }

    [System.Serializable]
    public class ManifestAsset {
        public string file;
        public string md5;
    }

    [System.Serializable]
    public class ProjectManifest {
        public string version;
        public ManifestAsset[] assets;
    }

    public static string version;
    //if there are a big update, and eval url
    public static string bigUpdateUrl;

    Coroutine m_updateCoroutine;
    #endregion

    #region SystemFunction
    public static string LocalDataPath {
        get {
            return Application.persistentDataPath + "/updateAssets";
        }
    }

    public static WWW GetAsset(string path) {
        string dataFilePath = LocalDataPath + "/" + path;
        if (File.Exists(dataFilePath) && GameGlobal.EnableCacheWWW) {
            return new WWW("file://" + dataFilePath);
        }
        return new WWW(Application.streamingAssetsPath + "/" + path);
    }

    #endregion

    #region BusinessFunction
    public static string webServerUrl;
    public void CheckUpdate(OnUpdateEvent callback) {
        if (m_updateCoroutine != null) {
            StopCoroutine(m_updateCoroutine);
            m_updateCoroutine = null;
        }

        m_updateCoroutine = StartCoroutine(UpdateCo(callback));
    }

    IEnumerator UpdateCo(OnUpdateEvent callback) {
        string prefix = "file://";
        bool debug = false;
        if (PlayerPrefs.HasKey("DesignHomeDebug") && PlayerPrefs.GetInt("DesignHomeDebug") == 1) {
            debug = true;
        }
        WWW localVersionWWW = GetAsset("version.manifest");
        yield return localVersionWWW;
        if (!localVersionWWW.isDone) {
            callback(UpdateEventType.UPDATE_ERROR, 0, 0);
            yield break;
        }

        VersionManifest localVersion = JsonUtility.FromJson<VersionManifest>(localVersionWWW.text);
        localVersionWWW.Dispose();

        //remote version waiting
        WWW remoteVersionWWW = null;
        if (debug) {
            remoteVersionWWW = new WWW(localVersion.RemoteVersionTestUrl);
        }
        else {
            remoteVersionWWW = new WWW(localVersion.RemoteVersionUrl);
        }
        float ProgressRecordTime = Time.time;
        float lastProgress = 0;
        yield return null;
        while (!remoteVersionWWW.isDone) {
            if (Time.time > ProgressRecordTime + 10f) {
                //10秒检测一次下载进度
                float curProgress = remoteVersionWWW.progress;
                if (curProgress > lastProgress) {
                    //进度有变化
                    lastProgress = curProgress;
                    ProgressRecordTime = Time.time;
                    yield return null;
                } else {
                    //进度不变，重新下载
                    remoteVersionWWW.Dispose();
                    if (debug) {
                        remoteVersionWWW = new WWW(localVersion.RemoteVersionTestUrl);
                    } else {
                        remoteVersionWWW = new WWW(localVersion.RemoteVersionUrl);
                    }
                    ProgressRecordTime = Time.time;
                    lastProgress = 0;
                }
            }
            else {
                yield return null;
            }
        }
        if (!string.IsNullOrEmpty(remoteVersionWWW.error)) {
            callback(UpdateEventType.UPDATE_ERROR, 0, 0);
            yield break;
        }
        VersionManifest remoteVersion = JsonUtility.FromJson<VersionManifest>(remoteVersionWWW.text);
        byte[] remoteVersionByte = remoteVersionWWW.bytes;
        remoteVersionWWW.Dispose();


        //check bigUpdate or smallUpdate
        //eg: remoteVersion",1.0.0.2", localVersion:1.1.0.0
        string remoteBigVersion = remoteVersion.version.Split('.') [0];
        string localBigVersion = localVersion.version.Split('.')[0];
        string remoteMidVersion = remoteVersion.version.Split('.')[1];
        string localMidVersion = localVersion.version.Split('.')[1];

        if (remoteBigVersion != localBigVersion || remoteMidVersion != localMidVersion) {
#if UNITY_IOS && !UNITY_EDITOR
            bigUpdateUrl = remoteVersion.BigUpdateIosUrl;
#elif UNITY_ANDROID && !UNITY_EDITOR
            bigUpdateUrl = remoteVersion.BigUpdateAndroidUrl;
#elif UNITY_EDITOR && UNITY_ANDROID
            bigUpdateUrl = remoteVersion.BigUpdateAndroidUrl;
#elif UNITY_EDITOR && UNITY_IOS
            bigUpdateUrl = remoteVersion.BigUpdateIosUrl;
#endif
        
            callback(UpdateEventType.BIG_UPDATE, 0, 0);
            yield break;
        }

        WWW localProjectWWW = GetAsset("project.manifest");
        yield return localProjectWWW;
        if (!localProjectWWW.isDone) {
            callback(UpdateEventType.UPDATE_ERROR, 0, 0);
            yield break;
        }
        ProjectManifest localProject = JsonUtility.FromJson<ProjectManifest>(localProjectWWW.text);
        localProjectWWW.Dispose();

        if (remoteVersion.version == localVersion.version) {
            version = localVersion.version;
            webServerUrl = localVersion.webServerUrl;
            if (debug) {
                webServerUrl = localVersion.webServerTestUrl;
            }
			addLuaList(localProject);
            callback(UpdateEventType.ALREADY_UP_TO_DATE, 0, 0);
            yield break;
        }

        string downloadPath = LocalDataPath + "/downloadCache";

        ProjectManifest remoteProject = null;

        string cacheProjectPath = downloadPath + "/project.manifest";
        if (File.Exists(cacheProjectPath)) {
            WWW cacheProjectWWW = new WWW(prefix + cacheProjectPath);
            yield return cacheProjectWWW;
            if (cacheProjectWWW.isDone) {
                remoteProject = JsonUtility.FromJson<ProjectManifest>(cacheProjectWWW.text);
                if (remoteProject != null && remoteProject.version != remoteVersion.version) {
                    //缓存project.manifest是上一次记录，version不一致。删除。
                    Directory.Delete(downloadPath, true);
                    remoteProject = null;
                }
                cacheProjectWWW.Dispose();
            }
        }
        if (remoteProject == null) {
            WWW remoteProjectWWW = null;
            if (debug) {
                remoteProjectWWW = new WWW(remoteVersion.RemoteTestProjectUrl);
            } else {
                 remoteProjectWWW = new WWW(remoteVersion.RemoteProjectUrl);
            }

            yield return remoteProjectWWW;
            if (!remoteProjectWWW.isDone || !string.IsNullOrEmpty(remoteProjectWWW.error)) {
                callback(UpdateEventType.UPDATE_ERROR, 0, 0);
                yield break;
            }

            remoteProject = JsonUtility.FromJson<ProjectManifest>(remoteProjectWWW.text);
            Directory.CreateDirectory(downloadPath);
            File.WriteAllBytes(cacheProjectPath, remoteProjectWWW.bytes);
            remoteProjectWWW.Dispose();
        }

        List<string> downloadList = new List<string>();

        Dictionary<string, string> assetMd5 = new Dictionary<string, string>();
        for (int i = 0; i < localProject.assets.Length; ++i) {
            assetMd5[localProject.assets[i].file] = localProject.assets[i].md5;
        }
        for (int i = 0; i < remoteProject.assets.Length; ++i) {
            string path = remoteProject.assets[i].file;
            if (!IsUnderFolder(downloadPath, path) || !IsUnderFolder(LocalDataPath, path)) {
                callback(UpdateEventType.UPDATE_ERROR, 0, 0);
                yield break;
            }
            string md5;
            assetMd5.TryGetValue(path, out md5);
            if (md5 != remoteProject.assets[i].md5 && !File.Exists(downloadPath + "/" + path)) {
                downloadList.Add(path);
            }
        }

        callback(UpdateEventType.UPDATE_START, 0, downloadList.Count);

        for (int i = 0; i < downloadList.Count; ++i) {
            WWW fileWWW = null;
            if (debug) {
                fileWWW = new WWW(remoteVersion.PackageTestUrl + downloadList[i]);
            } else {
                fileWWW = new WWW(remoteVersion.PackageUrl + downloadList[i]);
            }
            yield return fileWWW;
            // A failed download, or bytes other than the manifest's md5, is never installed.
            if (!fileWWW.isDone || !string.IsNullOrEmpty(fileWWW.error)
                || !string.Equals(Md5(fileWWW.bytes), remoteProject.assets.First(a => a.file == downloadList[i]).md5, System.StringComparison.OrdinalIgnoreCase)) {
                callback(UpdateEventType.UPDATE_ERROR, 0, 0);
                yield break;
            }

            string writePath = downloadPath + "/" + downloadList[i];
            Directory.CreateDirectory(Path.GetDirectoryName(writePath));
            File.WriteAllBytes(writePath, fileWWW.bytes);
            fileWWW.Dispose();
            callback(UpdateEventType.UPDATE_PROGRESS, i + 1, downloadList.Count);
        }

        for (int i = 0; i < remoteProject.assets.Length; ++i) {
            string path = remoteProject.assets[i].file;
            string md5;
            assetMd5.TryGetValue(path, out md5);
            if (md5 != remoteProject.assets[i].md5) {
                string srcFilePath = downloadPath + "/" + path;
                string destFilePath = LocalDataPath + "/" + path;
                Directory.CreateDirectory(Path.GetDirectoryName(destFilePath));
                if (File.Exists(destFilePath)) {
                    File.Copy(srcFilePath, destFilePath, true);
                } else {
                    File.Move(srcFilePath, destFilePath);
                }
            }
        }
        if (File.Exists(LocalDataPath + "/project.manifest")) {
            File.Copy(cacheProjectPath, LocalDataPath + "/project.manifest", true);
        } else {
            File.Move(cacheProjectPath, LocalDataPath + "/project.manifest");
        }

        string writeVersionPath = LocalDataPath + "/version.manifest";
        if (File.Exists(writeVersionPath)) {
            File.Delete(writeVersionPath);
        }
        Directory.CreateDirectory(Path.GetDirectoryName(writeVersionPath));
        if (!File.Exists(writeVersionPath)) {
            File.WriteAllBytes(writeVersionPath, remoteVersionByte);
        }
        yield return null;
        Directory.Delete(downloadPath, true);
        version = remoteProject.version;
        webServerUrl = remoteVersion.webServerUrl;
        if (debug) {
            webServerUrl = remoteVersion.webServerTestUrl;
        }
		addLuaList(remoteProject);
        callback(UpdateEventType.UPDATE_FINISH, downloadList.Count, downloadList.Count);
        m_updateCoroutine = null;
        MetaManager.Instance.Init(true);
    }

    static string Md5(byte[] bytes) {
        using (MD5 md5 = MD5.Create()) {
            return System.BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "");
        }
    }

    static bool IsUnderFolder(string folder, string relativePath) {
        if (string.IsNullOrEmpty(relativePath)) {
            return false;
        }
        try {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(folder + "/" + relativePath);
            return full.StartsWith(root, System.StringComparison.Ordinal);
        } catch (System.Exception) {
            return false;
        }
    }

    public static List<string> luaList = new List<string>();
    static void addLuaList(ProjectManifest project)
    {
		foreach (ManifestAsset asset in project.assets)
        {
			if (asset.file.IndexOf("Script/")!=-1)
            {
				luaList.Add(asset.file);
			}
		}
	}
    #endregion
}
