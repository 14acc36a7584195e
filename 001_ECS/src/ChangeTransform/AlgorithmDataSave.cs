/*
 * Derives per-key spacing and offset values from pooled ChangeDataSave lists measured along one
 * axis. InitData is the entry point and runs four steps in a fixed order: the nearest distance
 * from the first item to the others, the left and right neighbours taken from the first item's
 * range, then the zheng and fu values, which both read the left neighbour stored by the second
 * step. Results sit in dictionaries keyed like the pool, so calling again for a key overwrites its
 * earlier values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChangeTransform
{
    public class AlgorithmDataSave
    {
        /// <summary>
        /// Input lists; every other dictionary here holds results under these same keys.
        /// </summary>
        public Dictionary<string, List<ChangeDataSave>> algroitmPool = new Dictionary<string, List<ChangeDataSave>>();
        public Dictionary<string, float> gaps = new Dictionary<string, float>();
        public Dictionary<string, float> zheng = new Dictionary<string, float>();
        public Dictionary<string, float> fu = new Dictionary<string, float>();
        public Dictionary<string, ChangeDataSave> left = new Dictionary<string, ChangeDataSave>();
        public Dictionary<string, ChangeDataSave> right = new Dictionary<string, ChangeDataSave>();
        /// <summary>
        /// Axis passed to every position, thickness and range query below.
        /// </summary>
        public ChangeScale.AxisType axis;
        public void InitData(string key)
        {
            if (algroitmPool==null)
            {
                return;   
            }
            if (!algroitmPool.ContainsKey(key))
            {
                return;   
            }
            // The order matters: AddZheng and AddFu read left[key], which SetLeftOrRight writes.
            SetGaps(key);
            SetLeftOrRight(key);
            AddZheng(key);
            AddFu(key);
        }

        private void SetGaps(string key)
        {
            // Stays 999 when the list holds one item. Example: positions 0, 3 and -1 give |0-3|=3,
            // then |0-(-1)|=1, so the gap is 1.
            float gap = 999;
            for (int i = 1; i < algroitmPool[key].Count; i++)
            {
                gap = GetMin(gap , algroitmPool[key][0].GetLocaPosition(axis) -  algroitmPool[key][i].GetLocaPosition(axis));
            }

            if (!gaps.ContainsKey(key))
            {
                gaps.Add(key,gap);   
            }
            else
            {
                gaps[key] = gap;
            }
            
        }


        /// <summary>
        /// With isZ true both inputs are made absolute first, so the result is the smaller
        /// magnitude and never negative; with false it is a plain minimum. GetMax mirrors this for
        /// the larger value.
        /// </summary>
        private float GetMin(float x,float y,bool isZ=true)
        {
            if (isZ)
            {
                x = Mathf.Abs(x);
                y = Mathf.Abs(y);
            }

            if (x > y)
            {
                return y;                
            }

            return x;
        }
        private float GetMax(float x, float y, bool isZ = true)
        {
            if (isZ)
            {
                x = Mathf.Abs(x);
                y = Mathf.Abs(y);
            }

            if (x < y)
            {
                return y;                
            }

            return x;
        }
        
        private void SetLeftOrRight(string key)
        {
            if (key == null)
            {
                return;
            }
            if (!algroitmPool.ContainsKey(key))
            {
                return;
            }
            // Reads element 0, so the list must hold at least one item here. Fewer than two range
            // entries set both neighbours to null; otherwise the first entry is left and the
            // second right.
            List<ChangeDataSave> mSelectLastPointPool = algroitmPool[key][0].GetRange(axis);
            if (!left.ContainsKey(key))
            {
                left.Add(key,null);
            }
            if (mSelectLastPointPool.Count < 2)
            {
                left[key] = null;
            }
            else
            {
                left[key] = mSelectLastPointPool[0];
            }

            if (!right.ContainsKey(key))
            {
                right.Add(key,null);
            }
            if (mSelectLastPointPool.Count < 2)
            {
                right[key] = null;
            }
            else
            {
                right[key] = mSelectLastPointPool[1];
            }
        }

        private void AddZheng(string key)
        {
            if (left==null)
            {
                return;   
            }

            if (!zheng.ContainsKey(key))
            {
                // Seeds 0 so the key exists even when there is no left neighbour.
                zheng.Add(key,0);
            }
            
            if (left[key] != null)
            {
                // Example: a left neighbour at 5 with thickness 1 and a highest pooled position of
                // 4 give zheng 6 - 4 = 2.
                var leftZ =  left[key].GetLocaPosition(axis) + left[key].GetTickness(axis);
                float addZheng = leftZ - GetHeadPos(key); 
                zheng[key] = addZheng;
            }
        }

        private float GetHeadPos(string key)
        {
            // Plain comparison (isZ false), so signs count; an empty list returns -999.
            float headPos = -999;
            if (algroitmPool.ContainsKey(key))
            {
                for (int i = 0; i < algroitmPool[key].Count; i++)
                { 
                    headPos = GetMax(headPos, algroitmPool[key][i].GetLocaPosition(axis),false);
                }
            }
            return headPos;
        }
        private float GetTailPos(string key)
        {
            // Lowest pooled position, again with signs kept; an empty list returns 999.
            float tailPos = 999;
            if (algroitmPool.ContainsKey(key))
            {
                for (int i = 0; i < algroitmPool[key].Count; i++)
                { 
                    tailPos = GetMin(tailPos, algroitmPool[key][i].GetLocaPosition(axis),false);
                }
            }
            return tailPos;
        }
        private void AddFu(string key)
        {
            if (left==null)
            {
                return;   
            }

            if (!zheng.ContainsKey(key))
            {
                zheng.Add(key,0);
            }
            
            if (left[key] != null)
            {
                // fu is written only when a left neighbour exists, so it may lack the key.
                // Example: left at 5, thickness 1 and lowest position -2 give 4 - (-2) = 6.
                var leftZ =  left[key].GetLocaPosition(axis) - left[key].GetTickness(axis);
                float addFu = leftZ - GetTailPos(key); 
                fu[key] = addFu;
            }
        }
    }
}
