// Stand-in for UnityEngine's 3D scene parts that draw or collide (nothing is drawn), Gizmos (editor drawing: ignored)
// and the IMGUI Event (only what the host feeds it).
using System;

namespace UnityEngine
{
    public class Mesh : Object { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get; set; } }
    public class MeshCollider : Collider { public Mesh sharedMesh { get; set; } }
    public class AudioListener : Behaviour { }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, Layout = 8, Ignore = 11 }
    public class Event
    {
        public static Event current { get; set; } = new Event { type = EventType.Ignore };
        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
