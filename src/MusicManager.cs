/*
 * Plays looping menu music and two one-shot sound effects from one object that survives scene
 * loads. The first instance becomes Instance, and any later instance destroys its own GameObject
 * in Awake.
 */
using UnityEngine;
using XLua;

[Hotfix]
public class MusicManager : MonoBehaviour 
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	static MusicManager _sInstance = null;

	public AudioClip menu;
	public AudioClip press;
	public AudioClip close;
	private AudioSource menuAs;
	private AudioSource pressAs;
	private AudioSource closeAs;

	public static MusicManager Instance 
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
	void Awake ()
    {
		if (Instance != null) 
		{
			Destroy(this.gameObject);
			return;
		}
		
		Instance = this;
		DontDestroyOnLoad(this.gameObject);
	}

	void Start()
	{
		this.menuAs = gameObject.AddComponent<AudioSource>();
		this.menuAs.clip = this.menu;
		this.menuAs.loop = true;
		// Any nonzero musiceState keeps the menu music silent, and the value is checked only here
		// at startup.
		if (!PlayerPrefs.HasKey("musiceState") || PlayerPrefs.GetInt("musiceState") == 0)
        {
        	this.menuAs.Play();
        }
        this.pressAs = gameObject.AddComponent<AudioSource>();
        this.pressAs.loop = false;
		this.pressAs.clip = this.press;

		this.closeAs = gameObject.AddComponent<AudioSource>();
        this.closeAs.loop = false;
		this.closeAs.clip = this.close;
	}

	void OnDestroy () 
	{
		if (Instance == this) 
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Effects play only when soundState is 0, which PlayerPrefs.GetInt also returns when the key
	/// is missing, so sound is on by default. PlayPress and PlayClose rely on Start having run,
	/// because the audio sources are created there.
	/// </summary>
	public void PlayPress()
	{
		if (PlayerPrefs.GetInt("soundState") == 0)
        {
			this.pressAs.Play();
		}
	}

	public void PlayClose()
	{
		if (PlayerPrefs.GetInt("soundState") == 0)
        {
			this.closeAs.Play();
		}
	}
}
