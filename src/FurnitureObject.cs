/*
 * Gives a placed furniture object a collider and records its slot and id. It uses a MeshCollider
 * built from the MeshFilter's mesh if one exists, and otherwise a BoxCollider sized from the
 * metadata.
 */
using UnityEngine;
using XLua;

[Hotfix]
public class FurnitureObject : MonoBehaviour
{
    public int m_slot { get; set; }

    public int m_id { get; set; }

    public void init(int slot, int id)
    {
        FurnitureMeta meta = FurnitureMeta.Get(id);
        if (meta != null)
        {
            MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                MeshCollider mc = gameObject.AddComponent<MeshCollider>();
                mc.sharedMesh = meshFilter.mesh;
            }
            else
            {
                BoxCollider bc = gameObject.AddComponent<BoxCollider>();
                bc.size = meta.FurnitureSize;
                // Raising the centre by half the height makes the box sit on the object's origin
                // instead of straddling it.
                bc.center = new Vector3(0, meta.FurnitureSize.y * .5f, 0);
            }
        }

        m_slot = slot;
        m_id = id;
    }

    void OnDrawGizmos()
    {
        draw(false);
    }

    private void draw(bool selected)
    {
        BoxCollider bc = gameObject.GetComponent<BoxCollider>();
        if (bc != null)
        {
        }
    }
}
