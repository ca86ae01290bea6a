/*
 * Shows the HouseView mission detail when this object is disabled.
 */
using UnityEngine;

public class EnterToFinish : MonoBehaviour
{
	private void OnDisable()
	{
		this.gameObject.GetComponentInParent<MainUI>().GetComponentInChildren<HouseView>().ShowMissionDetail();
	}
}
