/*
 * Holds an integer speed for each animation plus an activation string; SetTheSpeed parses its
 * string arguments and shifts one speed up or down.
 */
using UnityEngine;

namespace ECS
{
    public class AnimatorComponent:BaseComponent
    {
        public int[] Speeds;//记录每个动画组件的速度

        public string AnimtorFunc;//激活对应的动画组件

        //设置动画速度
        public void SetTheSpeed(string t_IndexS,string t_valueOffset,bool t_OffsetDir)
        {
            // The index must parse and be below Speeds.Length. An unparsable offset stays 0,
            // leaving the speed unchanged; Speeds[1]=5 with "1","3",false gives 2.
            if (int.TryParse(t_IndexS, out int t_Index) && t_Index < Speeds.Length)
            {
                int t_valueInt = 0;
                int.TryParse(t_valueOffset, out t_valueInt);
                Speeds[t_Index] = t_OffsetDir ? Speeds[t_Index] + t_valueInt : Speeds[t_Index] - t_valueInt;
            }
        }
    }
}
