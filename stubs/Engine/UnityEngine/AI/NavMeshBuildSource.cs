// Stand-in for Unity's UnityEngine.AI.NavMeshBuildSource and NavMeshBuildSourceShape (engine not available here): plain data.
namespace UnityEngine.AI
{
    public enum NavMeshBuildSourceShape
    {
        Mesh = 0,
        Box = 2
    }

    public struct NavMeshBuildSource
    {
        public NavMeshBuildSourceShape shape { get; set; }
        public Object sourceObject { get; set; }
        public Matrix4x4 transform { get; set; }
        public Vector3 size { get; set; }
        public int area { get; set; }
        public Component component { get; set; }
    }
}
