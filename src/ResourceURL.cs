/*
 * Holds the server URLs and local cache paths the texture loaders use, read from url.json in
 * streaming assets. The Instance getter parses the file with JsonUtility on first access and then
 * calls initUrl, which prefixes CdnBaseUrl onto most URL fields. Later accesses return the same
 * object.
 */
using System;
using UnityEngine;
using XLua;

[Hotfix]
[Serializable]
public class ResourceURL 
{
    private static ResourceURL s_instance = null;
    
    public string CdnBaseUrl;
    public string FurnitureUrl;
    public string FurniturePictureUrl;
    public string FurniturePictureCache;
    public string HouseUrl;
    public string MissionBackUrl;
    public string MissionBackCache;
    public string WorksPictureUrl;
    public string WorksPictureCache;
    public string FBPhotoUrl;
    public string UserPhotoUrl;
    public string UserPhotoCache;
    public string SharePhotoUrl;
    public string SharePhotoCache;
    public string FurnitureTypePictureCache;
    public string FurnitureIconUrl;
    public string FurnitureBrandPictureCache;
    public string FurnitureBrandPicUrl;
    public string FurnitureBrandLogoCache;
    public string FurnitureBrandLogUrl;
    public string NewFunctionPicCache;
    public string NewFunctionPicUrl;
    public string DesignUploadUrl;
    public string PhotoUploadUrl;
    public string ShareUploadUrl;
    public string SystemCorclePicUrl;
    public string SystemCorclePicCache;
    public string LoginUiPicUrl;
    public string LoginUiPicCache;



    /// <summary>
    /// Loads the settings lazily on first access. The empty loop blocks the calling thread until
    /// the streaming asset has been read, and later accesses reuse s_instance.
    /// </summary>
    public static ResourceURL Instance
	{
		get
		{
			if (s_instance == null)
            {
                var www = StreamingAssetsManager.GetAsset("url.json");
                while (!www.isDone) { }
                s_instance = JsonUtility.FromJson<ResourceURL>(www.text);
                s_instance.initUrl();
            }
			return s_instance;
		}
	}

    /// <summary>
    /// Must run only once per object, because each field gets CdnBaseUrl prepended: CdnBaseUrl "A/"
    /// and FurniturePictureUrl "pic/" become "A/pic/", and a second call would prefix again. Cache
    /// paths, FBPhotoUrl, DesignUploadUrl and PhotoUploadUrl are left as read.
    /// </summary>
    void initUrl()
    {
        this.FurnitureUrl = this.CdnBaseUrl + this.FurnitureUrl;
        this.FurniturePictureUrl = this.CdnBaseUrl + this.FurniturePictureUrl;
        this.HouseUrl = this.CdnBaseUrl + this.HouseUrl;
        this.MissionBackUrl = this.CdnBaseUrl + this.MissionBackUrl;
        this.WorksPictureUrl = this.CdnBaseUrl + this.WorksPictureUrl;
        this.UserPhotoUrl = this.CdnBaseUrl + this.UserPhotoUrl;
        this.SharePhotoUrl = this.CdnBaseUrl + this.SharePhotoUrl;
        this.FurnitureIconUrl = this.CdnBaseUrl + this.FurnitureIconUrl;
        this.FurnitureBrandPicUrl = this.CdnBaseUrl + this.FurnitureBrandPicUrl;
        this.FurnitureBrandLogUrl = this.CdnBaseUrl + this.FurnitureBrandLogUrl;
        this.NewFunctionPicUrl = this.CdnBaseUrl + this.NewFunctionPicUrl;
        this.ShareUploadUrl = this.CdnBaseUrl + this.ShareUploadUrl;
        this.SystemCorclePicUrl = this.CdnBaseUrl + this.SystemCorclePicUrl;
        this.LoginUiPicUrl = this.CdnBaseUrl + this.LoginUiPicUrl;
    }
}
