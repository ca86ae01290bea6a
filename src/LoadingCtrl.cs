/*
 * Shows and hides a loading overlay and exposes the first instance as a static singleton. The
 * overlay starts hidden, and StartLoading moves it to the last sibling so it draws over its
 * siblings.
 */
using UnityEngine;


public class LoadingCtrl : MonoBehaviour
{
    [SerializeField]
    private RectTransform LoadRt;

    public static LoadingCtrl Instance
    {
        get; private set;
    }


    public void StartLoading()
    {
        LoadRt.SetAsLastSibling();
        LoadRt.gameObject.SetActive(true);
    }

    public void EndLoading()
    {
        LoadRt.gameObject.SetActive(false);
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        EndLoading();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
