/*
 * Selects the first furniture shop grid entry when this object is disabled.
 */
using UnityEngine;

public class EnterOnSelect : MonoBehaviour
{
	private void OnDisable()
	{
		this.gameObject.GetComponentInParent<MainUI>().m_HouseView.m_FurnitureListShop.m_grid[0].OnSelect();
	}
}
