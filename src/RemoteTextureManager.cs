/*
 * Downloads textures by URL one at a time through a single coroutine and keeps them in a bounded
 * in-memory cache. Callers enqueue work with AddTask or one of the typed wrappers, which build a
 * URL and a local cache path from ResourceURL, and AddTask starts RunTask when no run is active.
 * RunTask takes tasks in the order they were added and serves non-readable requests from the
 * memory cache when it can. Otherwise it downloads with stall and error retries, stores the result
 * and invokes the callback. CancelTask and the coroutine share curTask, so cancelling the running
 * task ends its download early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using XLua;

[Hotfix]
public class RemoteTextureManager : MonoBehaviour
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    static RemoteTextureManager _sInstance = null;

    /// <summary>
    /// Placeholder texture loaded once in Awake. Callbacks that would receive it are skipped unless
    /// the task's IsReturnNone is set.
    /// </summary>
    Texture2D none;
    /// <summary>
    /// Pending requests, always taken from index 0, so they run in the order they were added.
    /// </summary>
    List<Task> m_task;
    /// <summary>
    /// Cache keys in insertion order, with the front entries evicted first. Every add to m_texture
    /// also appends here, which keeps the two collections in step.
    /// </summary>
    List<string> m_textureKeyList;
    Dictionary<string, Texture2D> m_texture;

    /// <summary>
    /// Non-null while a RunTask run is active. AddTask checks it so that a second run is not
    /// started.
    /// </summary>
    Coroutine m_coroutine;
    /// <summary>
    /// Task being processed by RunTask, or null between tasks. CancelTask reads it to stop an
    /// in-flight download.
    /// </summary>
    Task curTask;

    /// <summary>
    /// The collections are created here rather than in Awake, so they exist even on an instance
    /// that never becomes Instance.
    /// </summary>
    public RemoteTextureManager()
    {
        m_task = new List<Task>();
        m_textureKeyList = new List<string>();
        m_texture = new Dictionary<string, Texture2D>();
    }

    /// <summary>
    /// One queued request: the target URL, the local cache path, the callback, the owner matched by
    /// CancelTask, and the state RunTask uses to detect stalls and count retries.
    /// </summary>
    private class Task
    {
        public WWW www;
        public string m_url;
        public string m_localPath;
        public Action<Texture2D> m_callback;
        /// <summary>
        /// ProgressRecordTime and lastProgress record when download progress last increased.
        /// RunTask restarts the request after 5 seconds with no increase.
        /// </summary>
        public float ProgressRecordTime;
        public float lastProgress;
        /// <summary>
        /// retryTime counts the restarts so far and tryTime is their limit. With tryTime 3, a
        /// request can be attempted up to four times in total.
        /// </summary>
        public int retryTime;
        public GameObject m_owner;
        public bool IsReturnNone;

        public bool textureReadAble;
        public float scale;
        public int tryTime;

        public Task(float scale, bool readable)
        {
            this.scale = scale;
            this.textureReadAble = readable;
            this.tryTime = 3;
            this.www = null;
        }
    }

    public static RemoteTextureManager Instance
    {
        get
        {
            return _sInstance;
        }

        private set
        {
            _sInstance = value;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Only the first instance loads the placeholder and becomes Instance. The empty loop
        // blocks the main thread until the streaming asset has been read.
        if (Instance == null)
        {
            var www = StreamingAssetsManager.GetAsset("none.png");
            while (!www.isDone) { }
            none = www.texture;

            Instance = this;
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Processes the queue until it is empty, then clears m_coroutine and ends, so the next AddTask
    /// starts a fresh run.
    /// </summary>
    IEnumerator RunTask()
    {
        while (true)
        {
            while (m_task.Count > 0)
            {
                // Stall and retry state is reset for each task as it is taken off the queue.
                curTask = m_task[0];
                curTask.ProgressRecordTime = Time.time;
                curTask.lastProgress = 0f;
                curTask.retryTime = 0;
                m_task.RemoveAt(0);

                Texture2D texture = null;

                // Readable requests always download, because cached entries may be non-readable.
                // Otherwise a cached texture for the same URL is reused, and the callback runs
                // without any network request.
                if (curTask.textureReadAble || !m_texture.TryGetValue(curTask.m_url, out texture))
                {
                    curTask.www = null;
                    if (GameGlobal.EnableCacheWWW)
                    {
                        curTask.www = WWWFileCache.LoadFromCacheOrDownload(curTask.m_url, curTask.m_localPath);
                    }
                    else
                    {
                        curTask.www = new WWW(curTask.m_url);
                    }

                    // Waits one frame before polling the new request.
                    yield return null;

                    // Polls until the request finishes, fails past the retry limit, or has its www
                    // cleared by CancelTask. Each pass yields, so polling happens at most once per
                    // frame.
                    while (curTask != null && curTask.www != null)
                    {
                        if (!curTask.www.isDone)
                        {
                            // Progress is sampled only after 5 seconds with no recorded progress.
                            // An increase resets the timer, while no increase counts as a stall.
                            // Example: with tryTime 3 and progress stuck at 0.4 for 5 seconds, the
                            // request restarts and retryTime becomes 1.
                            if (Time.time > curTask.ProgressRecordTime + 5)
                            {
                                // reload texture
                                float progress = curTask.www.progress;
                                if (progress > curTask.lastProgress)
                                {
                                    curTask.lastProgress = progress;
                                    curTask.ProgressRecordTime = Time.time;
                                    yield return null;
                                }
                                else
                                {
                                    if (curTask.retryTime >= curTask.tryTime)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        Debug.Log("Get Texture Time out and restart:" + curTask.m_url);
                                        curTask.www.Dispose();

                                        // Restarts request the URL directly, even when
                                        // EnableCacheWWW is set.
                                        curTask.www = new WWW(curTask.m_url);
                                        curTask.ProgressRecordTime = Time.time;
                                        curTask.lastProgress = 0;
                                        curTask.retryTime++;
                                        yield return null;
                                    }

                                }
                            }
                            else
                            {
                                yield return null;
                            }
                        }
                        else if (!string.IsNullOrEmpty(curTask.www.error))
                        {
                            // A finished request with an error is retried like a stall, but after
                            // a one-second pause. With tryTime 0, the first error ends the loop.
                            if (curTask.retryTime >= curTask.tryTime)
                            {
                                break;
                            }
                            else
                            {
                                Debug.Log("Get Texture Time out and restart:" + curTask.m_url);
                                curTask.www.Dispose();
                                yield return new WaitForSeconds(1f);

                                curTask.www = new WWW(curTask.m_url);
                                curTask.ProgressRecordTime = Time.time;
                                curTask.lastProgress = 0f;
                                curTask.retryTime++;
                                yield return null;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // www is null here only when CancelTask has disposed it. In that case the run
                    // moves on to the next task without calling the callback.
                    if (curTask != null && curTask.www != null)
                    {
                        if (curTask.www.isDone && string.IsNullOrEmpty(curTask.www.error))
                        {
                            if (curTask.textureReadAble)
                            {
                                // A scale below 0.99 resizes the readable texture. The sizes are
                                // truncated, so scale 0.5 on a 1025 by 768 texture gives 512 by
                                // 384.
                                if (curTask.scale < 0.99)
                                {
                                    Texture2D t = curTask.www.texture;
                                    int new_width = (int)(curTask.scale * t.width);
                                    int new_height = (int)(curTask.scale * t.height);
                                    texture = TextureUtility.ScaleBilinearEx(t, new_width, new_height);
                                }
                                else
                                {
                                    texture = curTask.www.texture;
                                }
                            }
                            else
                            {
                                // Non-readable requests take textureNonReadable, whose pixels
                                // cannot be read back from script.
                                texture = curTask.www.textureNonReadable;
                            }

                            if (texture != null)
                            {
                                // Once more than 120 keys are cached, the 10 oldest are dropped
                                // and unused assets are unloaded. For example, 121 keys drop to
                                // 111 before the new key is added.
                                if (m_textureKeyList.Count > 120)
                                {
                                    for (int i = 0; i < 10; i++)
                                    {
                                        var key = m_textureKeyList[0];
                                        m_textureKeyList.Remove(key);
                                        m_texture.Remove(key);
                                    }

                                    Resources.UnloadUnusedAssets();
                                    Debug.Log("Release Texture cache count: " + m_texture.Count);
                                }

                                // An existing entry for the URL is kept as it is, so a readable
                                // re-download does not replace it.
                                if (!m_texture.ContainsKey(curTask.m_url))
                                {
                                    m_texture.Add(curTask.m_url, texture);
                                    m_textureKeyList.Add(curTask.m_url);
                                }
                            }

                            if (GameGlobal.EnableCacheWWW)
                            {
                                // The download is written to the local cache path only after it
                                // has finished without an error.
                                WWWFileCache.SaveCache(curTask.m_localPath, curTask.www);
                            }
                        }
                        else
                        {
                            texture = null;
                        }

                        // The request is disposed whether it succeeded or failed.
                        if (curTask.www != null)
                        {
                            curTask.www.Dispose();
                            curTask.www = null;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }

                // Callbacks get the texture unless it is the placeholder and IsReturnNone is
                // false. After a failure, they get null only when tryTime is 0 and are otherwise
                // not called. Exceptions are logged, so one failing callback does not stop the
                // queue.
                if (curTask.m_callback != null)
                {
                    try
                    {
                        if (texture != null)
                        {
                            if (texture != none || curTask.IsReturnNone)
                            {
                                curTask.m_callback(texture);
                            }
                        }
                        else
                        {
                            if (curTask.tryTime == 0)
                            {
                                curTask.m_callback(null);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }

                curTask = null;
            }

            if (m_task.Count <= 0)
            {
                m_coroutine = null;
                break;
            }
        }
    }

    /// <summary>
    /// Queues a request at scale 1 and starts the coroutine when none is running. StartCoroutine
    /// runs RunTask up to its first yield at once, so a cache hit can invoke the callback before
    /// AddTask returns.
    /// </summary>
    public void AddTask(string url, int tryTime, bool readable, string localPath, GameObject owner, Action<Texture2D> callback, bool IsReturnNone = true)
    {
        Task info = new Task(1, readable);
        info.tryTime = tryTime;
        info.m_url = url;
        info.m_localPath = localPath;
        info.m_callback = callback;
        info.m_owner = owner;
        info.IsReturnNone = IsReturnNone;
        m_task.Add(info);

        if (m_coroutine == null)
        {
            m_coroutine = StartCoroutine(RunTask());
            // A run served wholly from memory has already ended; nothing is left running.
            if (curTask == null) m_coroutine = null;
        }
    }

    /// <summary>
    /// Removes queued tasks whose owner matches, where null matches tasks added without an owner.
    /// For the running task, it drops the callback and disposes the request so RunTask moves on.
    /// </summary>
    public void CancelTask(GameObject owner = null)
    {
        m_task.RemoveAll(x => x.m_owner == owner);

        if (curTask != null && curTask.m_owner == owner)
        {
            curTask.m_callback = null;
            if (curTask.www != null)
            {
                curTask.www.Dispose();
                curTask.www = null;
            }
        }
    }

    /// <summary>
    /// Inserts or replaces a cached texture by key. New keys go to the end of the eviction order,
    /// while replaced keys keep their place. Unused assets are unloaded on every call.
    /// </summary>
    public void UpdateTextureDic(string key, Texture2D Value)
    {
        if (!m_texture.ContainsKey(key))
        {
            m_texture.Add(key, Value);
            m_textureKeyList.Add(key);
        }
        else
        {
            m_texture[key] = Value;
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// An unknown id gives a null meta, so nothing is queued and the callback is never called. The
    /// small variant adds "small" to the cache file name but a small/ folder to the URL.
    /// </summary>
    public void AddFuniturePictureTask(int furnitureId, bool big, GameObject owner, Action<Texture2D> callback)
    {
        FurnitureMeta furnitureMeta = FurnitureMeta.Get(furnitureId);
        if (furnitureMeta != null)
        {
            if (!big)
            {
                var localPath = ResourceURL.Instance.FurniturePictureCache + "small" + furnitureMeta.FurniturePic + ".jpg";
                var url = ResourceURL.Instance.FurniturePictureUrl + "small/" + furnitureMeta.FurniturePic + ".jpg";
                this.AddTask(url, 3, false, localPath, owner, callback);
            }
            else
            {
                var localPath = ResourceURL.Instance.FurniturePictureCache + furnitureMeta.FurniturePic + ".jpg";
                var url = ResourceURL.Instance.FurniturePictureUrl + furnitureMeta.FurniturePic + ".jpg";
                this.AddTask(url, 3, false, localPath, owner, callback);
            }

        }
    }

    public void AddMissionBackTask(string picName, GameObject owner, Action<Texture2D> callback)
    {
        var localPath = ResourceURL.Instance.MissionBackCache + picName + ".jpg";
        var url = ResourceURL.Instance.MissionBackUrl + picName + ".jpg";
        this.AddTask(url, 3, false, localPath, owner, callback);
    }

    public void AddWorksPictureTask(string picName, bool readable, GameObject owner, Action<Texture2D> callback)
    {
        var localPath = ResourceURL.Instance.WorksPictureCache + picName + ".jpg";
        var url = ResourceURL.Instance.WorksPictureUrl + picName + ".jpg";
        // Allows 2 retries and lets the caller choose whether the texture is readable.
        this.AddTask(url, 2, readable, localPath, owner, callback);
    }

    public void AddCirclePicture(string contentName, GameObject owner, Action<Texture2D> callback)
    {
        var localPath = ResourceURL.Instance.SystemCorclePicCache + contentName + ".jpg";
        var url = ResourceURL.Instance.SystemCorclePicUrl + contentName + ".jpg";
        this.AddTask(url, 3, false, localPath, owner, callback);
    }

    /// <summary>
    /// Prefers picName and falls back to fbPicName, skipping empty names and 9527; if both are
    /// skipped, nothing is queued. It allows 0 retries and passes IsReturnNone false, so the
    /// placeholder is never delivered and a failure gives a null callback.
    /// </summary>
    public void AddUserPhotoTask(string picName, string fbPicName, GameObject owner, Action<Texture2D> callback)
    {
        if (!string.IsNullOrEmpty(picName) && picName != "9527")
        {
            var localPath = ResourceURL.Instance.UserPhotoCache + picName + ".jpg";
            var url = ResourceURL.Instance.UserPhotoUrl + picName + ".jpg";
            this.AddTask(url, 0, false, localPath, owner, callback, false);
        }
        else if (!string.IsNullOrEmpty(fbPicName) && fbPicName != "9527")
        {
            var localPath = ResourceURL.Instance.UserPhotoCache + fbPicName + ".png";
            // FBPhotoUrl is a format string with the name inserted, and initUrl does not prefix it
            // with CdnBaseUrl.
            var url = string.Format(ResourceURL.Instance.FBPhotoUrl, fbPicName);
            this.AddTask(url, 0, false, localPath, owner, callback, false);
        }
    }

    public void AddFunitureTypePictureTask(int furnitureTypeId, GameObject owner, Action<Texture2D> callback)
    {
        FurnitureTypeMeta furnitureTypeMeta = FurnitureTypeMeta.Get(furnitureTypeId);
        if (furnitureTypeMeta != null)
        {
            var localPath = ResourceURL.Instance.FurnitureTypePictureCache + furnitureTypeMeta.FurnitureTypeIcon + ".png";
            var url = ResourceURL.Instance.FurnitureIconUrl + furnitureTypeMeta.FurnitureTypeIcon + ".png";
            this.AddTask(url, 3, false, localPath, owner, callback);
        }
    }

    public void AddFurnitureBrandPictureTask(int furnitureBrandId, GameObject owner, Action<Texture2D> callback)
    {
        FurnitureBrandMeta furnitureBrandMeta = FurnitureBrandMeta.Get(furnitureBrandId);
        if (furnitureBrandMeta != null)
        {
            var localPath = ResourceURL.Instance.FurnitureBrandPictureCache + furnitureBrandMeta.BrandIcon + ".jpg";
            var url = ResourceURL.Instance.FurnitureBrandPicUrl + furnitureBrandMeta.BrandIcon + ".jpg";
            this.AddTask(url, 3, false, localPath, owner, callback);
        }
    }

    public void AddFurnitureBrandLogoTask(int furnitureBrandId, GameObject owner, Action<Texture2D> callback)
    {
        FurnitureBrandMeta furnitureBrandMeta = FurnitureBrandMeta.Get(furnitureBrandId);
        if (furnitureBrandMeta != null)
        {
            var localPath = ResourceURL.Instance.FurnitureBrandLogoCache + furnitureBrandMeta.BrandIcon + ".jpg";
            var url = ResourceURL.Instance.FurnitureBrandLogUrl + furnitureBrandMeta.BrandIcon + ".jpg";
            this.AddTask(url, 3, false, localPath, owner, callback);
        }
    }

    public void AddNewFunctionPicture(string picName, GameObject owner, Action<Texture2D> callback)
    {
        var localPath = ResourceURL.Instance.NewFunctionPicCache + picName + ".jpg";
        var url = ResourceURL.Instance.NewFunctionPicUrl + picName + ".jpg";
        this.AddTask(url, 3, false, localPath, owner, callback);
    }

    /// <summary>
    /// Zero retries, so a failed load calls back with null.
    /// </summary>
    public void AddBackGrounePicture(string picName, GameObject owner, Action<Texture2D> callback)
    {
        var localPath = ResourceURL.Instance.LoginUiPicCache + picName + ".jpg";
        var url = ResourceURL.Instance.LoginUiPicUrl + picName + ".jpg";
        this.AddTask(url, 0, false, localPath, owner, callback);
    }
}
