// The build's model prefabs of the wrapping machine, the palletizer and the lifts.
using UnityEngine;

namespace Start
{
    static partial class ModelArt
    {
        static void Machines()
        {
        }
    }
}
