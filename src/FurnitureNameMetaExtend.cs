/*
 * Returns the furniture name for an id, or empty when no entry matches.
 */
using UnityEngine;

public partial class FurnitureNameMeta {
    public static string GetName(int id)
    {
        FurnitureNameMeta meta = Get(id);
        if (meta != null)
        {
            return meta.FurnitureName;
        }
        return string.Empty;
    }
}
