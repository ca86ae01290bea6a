/*
 * Keeps one static instance and, while the step2 preference is below 1, shows the cover texture
 * published by CoverImg; otherwise it hides itself.
 */
using UnityEngine;

public class CoverMainPage : MonoBehaviour
{

    public static CoverMainPage Instance
    {
        get; private set;
    }

    private void Awake()
    {
        // Only the first instance registers, and OnDestroy clears the slot only if it still holds
        // this one.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Start()
    {
        if (PlayerPrefs.GetFloat("step2") < 1)
        {
            GetComponent<UnityEngine.UI.RawImage>().texture = CatchPicture.CoverPic;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }


}
