/*
 * Marks a furniture placement area in the editor by drawing gizmos in the object's local space.
 * The outer wire box spans m_width by m_length and is 2 units tall. An inner box, half as wide,
 * half as long and 1 unit tall, sits a quarter of the footprint toward the side named by m_align.
 * Colours change when the object is selected.
 */
using UnityEngine;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class FurnitureSlot : MonoBehaviour {
	public int m_index;
	public float m_width;
	public float m_length;
	public bool NoShadow;
	public EAlignment m_align;
	public enum EAlignment {
		Center	= 0,
		Right	= 1,
		RightFront	= 2,
		Front		= 3,
		LeftFront	= 4,
		Left		= 5,
		LeftBack	= 6,
		Back		= 7,
		RightBack	= 8,
	}
	void Start() {}
	void Update() {}
	
	void OnDrawGizmos()	{ draw(false); }
	void OnDrawGizmosSelected()	{ draw(true); }
	void draw(bool selected) {
		Gizmos.color = selected ? Color.red : Color.green;
		
		// Gizmo offsets and sizes then follow the transform's position, rotation and scale.
		Gizmos.matrix = transform.localToWorldMatrix;
		
		Gizmos.DrawWireCube(new Vector3(0, 1, 0), new Vector3(m_width, 2, m_length));
		
		Gizmos.color = selected ? Color.yellow : Color.blue;
		switch (m_align) {
		case EAlignment.Center: 
			Gizmos.DrawWireCube(new Vector3(0, 0.5f, 0), new Vector3(m_width * 0.5f, 1, m_length * 0.5f));
			break;
		case EAlignment.Right:  
			// With width 4, the inner box centres at x=1 and spans x 0..2, touching the outer
			// box's right edge. Front offsets are positive z and Left offsets negative x.
			Gizmos.DrawWireCube(new Vector3(m_width * 0.25f, 0.5f, 0), new Vector3(m_width * 0.5f, 1, m_length * 0.5f));
			break;
		case EAlignment.RightFront: 
			Gizmos.DrawWireCube(new Vector3(m_width * 0.25f, 0.5f, m_length * 0.25f), new Vector3(m_width * 0.5f, 1, m_length * 0.5f));
			break;
		case EAlignment.Front:  
			Gizmos.DrawWireCube(new Vector3(0, 0.5f, m_length * 0.25f), new Vector3(m_width * 0.5f, 1, m_length * 0.5f));
			break;
		case EAlignment.LeftFront:  
			Gizmos.DrawWireCube(new Vector3(-m_width * 0.25f, 0.5f, m_length * 0.25f), new Vector3(m_width * 0.5f, 1, m_length * 0.5f));
			break;
		case EAlignment.Left:   
			Gizmos.DrawWireCube(new Vector3(-m_width * 0.25f, 0.5f, 0), new Vector3(m_width * 0.5f, 1, m_length * 0.5f));
			break;
		case EAlignment.LeftBack: 
			Gizmos.DrawWireCube(new Vector3(-m_width * 0.25f, 0.5f, -m_length * 0.25f), new Vector3(m_width * 0.5f, 1, m_length * 0.5f));
			break;
		case EAlignment.Back:   
			Gizmos.DrawWireCube(new Vector3(0, 0.5f, -m_length * 0.25f), new Vector3(m_width * 0.5f, 1, m_length * 0.5f));
			break;
		case EAlignment.RightBack:  
			Gizmos.DrawWireCube(new Vector3(m_width * 0.25f, 0.5f, -m_length * 0.25f), new Vector3(m_width * 0.5f, 1, m_length * 0.5f));
			break;
		}
	}
}
