// Stand-in for UnityEngine: LayerMask with Unity's built-in layers 0-5 and the project's layers (its tag manager is art, so the names are those the code uses).
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>Layer names by number; 8-13 are the layers the project's code names (8 model, 9 chosen/outline, 11 alarm, as Device.cs uses them).</summary>
        internal static readonly string[] Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Model", "Outline", "Floor", "Warn", "Axis", "Building", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        };

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return System.Array.IndexOf(Names, layerName);
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
