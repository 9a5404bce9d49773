// Stand-in for Unity's LayerMask (UnityEngine): written from Unity's documented behaviour.
namespace UnityEngine
{
    // A 32-bit mask of layers; converts to and from int implicitly.
    public struct LayerMask
    {
        int m_Mask;

        // Layer names by index: Unity's built-in layers; user layers (8..31, and the free ones below) are set
        // through SetLayerName, standing in for the project's tag-and-layer settings.
        static readonly string[] layerNames = new string[32];

        static LayerMask()
        {
            layerNames[0] = "Default";
            layerNames[1] = "TransparentFX";
            layerNames[2] = "Ignore Raycast";
            layerNames[4] = "Water";
            layerNames[5] = "UI";
        }

        public static void SetLayerName(int layer, string name)
        {
            if (layer >= 0 && layer < 32) layerNames[layer] = string.IsNullOrEmpty(name) ? null : name;
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        // -1 for a name no layer has.
        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            for (int i = 0; i < 32; i++)
                if (layerNames[i] == layerName) return i;
            return -1;
        }
        // Empty string for a layer without a name.
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32) return "";
            return layerNames[layer] ?? "";
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null) return mask;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
