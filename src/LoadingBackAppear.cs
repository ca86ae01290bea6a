/*
 * Each time the object is enabled, shows the background in the noBlack color and switches it to
 * black after one second. Real time is used, so a paused time scale does not delay the change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingBackAppear : MonoBehaviour 
{
	public Color noBlack;
	public Color black;
	public Image backGround;
	#region UNITY_METHORD
	void OnEnable ()
	{
		backGround.color = noBlack;
		StartCoroutine(ChangeBlack());
	}
	IEnumerator ChangeBlack()
	{
		yield return new WaitForSecondsRealtime (1);
		backGround.color = black;
	}
	#endregion
}
