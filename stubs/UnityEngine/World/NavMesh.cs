// Stand-in for Unity's NavMesh and NavMeshPath (UnityEngine namespace, as in Unity 5): written from Unity's
// documented behaviour. There is no baked navigation mesh here: every path is the straight line from the
// source to the target.
namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public sealed class NavMeshPath
    {
        Vector3[] cornerList = new Vector3[0];

        public Vector3[] corners { get { return (Vector3[])cornerList.Clone(); } internal set { cornerList = value; } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // The straight path: corners [source, target], complete.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }
}
