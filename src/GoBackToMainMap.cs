/*
 * Makes MainUI navigate back when this object is disabled.
 */
using UnityEngine;

public class GoBackToMainMap : MonoBehaviour
{
	private void OnDisable()
	{
		this.gameObject.GetComponentInParent<MainUI>().NavigationBack();
	}
}
