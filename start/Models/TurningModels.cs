// The build's model prefabs of the rotating conveyor, the curved conveyors and the Mecanum wheel sorter.
using UnityEngine;

namespace Start
{
    static partial class ModelArt
    {
        static void Turning()
        {
        }
    }
}
