using System;
using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// A camera speed (turn, move or scroll) set in the scene; AddNum steps it within [Min, Max].
    /// </summary>
    [Serializable]
    public class CameraSpeeder
    {
        [SerializeField] private float _Value = 1;
        [SerializeField] private float _Min = 0.1f;
        [SerializeField] private float _Max = 10;

        public float Value => _Value;

        public void AddNum(float num)
        {
            _Value = (_Value + num).GetRange(_Min, _Max);
        }
    }
}
