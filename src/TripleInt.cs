/*
 * The three vertex indices of one triangle, kept by MeshDynamicBatchOptimizer.
 */
namespace ValdeRelMesh
{
    [System.Serializable]
    public struct TripleInt
    {
        public int val1;
        public int val2;
        public int val3;
    }
}
