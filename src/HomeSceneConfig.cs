/*
 * Stores an inspector-editable scene name, defaulting to Mission; Start and Update are empty.
 */
using UnityEngine;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class HomeSceneConfig : MonoBehaviour {
	public string MissionScene = "Mission";
	void Start () {
	
	}
	
	void Update () {
	
	}
}
