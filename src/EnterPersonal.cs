/*
 * Sends MainUI to main page 4 when this object is disabled.
 */
using UnityEngine;

public class EnterPersonal : MonoBehaviour
{
	private void OnDisable()
	{
		this.gameObject.GetComponentInParent<MainUI>().GotoMainPage(4);
	}
}
