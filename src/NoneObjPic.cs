/*
 * Shows a remote picture loaded from a fixed path while a spinner turns. The loaded texture
 * replaces the image, stops the spin and hides the spinner, and disabling the object cancels the
 * pending download.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NoneObjPic : MonoBehaviour {
    public Transform loadingObj;
    public RawImage desImg;

    private void OnEnable()
    {
        string getUrl = "/top-design";
        StartCoroutine(LoadingTexture());
        RemoteTextureManager.Instance.AddCirclePicture(getUrl, null, (Texture2D img) => {
            desImg.texture = img;
            StopAllCoroutines();
            loadingObj.gameObject.SetActive(false);
        });
    }

    private void OnDisable()
    {
        if (RemoteTextureManager.Instance!= null)
        {
            RemoteTextureManager.Instance.CancelTask(desImg.gameObject);
        }
    }

    IEnumerator LoadingTexture()
    {
        while (true)
        {
            // Turns the spinner clockwise at 360 degrees per second of fixed time, one step per
            // physics update, until the load callback stops all coroutines.
            loadingObj.localRotation *= Quaternion.AngleAxis(Time.fixedDeltaTime * -360, Vector3.forward);
            yield return new WaitForFixedUpdate();
        }
    }
}
