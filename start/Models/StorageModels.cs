// The build's model prefabs of the spiral elevator, the CTU, the miniload and partition shelves and the AGV work area.
using UnityEngine;

namespace Start
{
    static partial class ModelArt
    {
        static void StorageKinds()
        {
        }
    }
}
