// The build's model prefabs of the chain, roller and belt transfer machines, the scanning door and the weighing machine.
using UnityEngine;

namespace Start
{
    static partial class ModelArt
    {
        static void Transfers()
        {
        }
    }
}
