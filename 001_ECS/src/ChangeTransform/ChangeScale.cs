/*
 * Resizes a composite object along one local axis by treating its direct children as parts: some
 * stretch, some move, some follow end caps, and repeated parts are laid out again at a fixed
 * spacing. ChangeDeformation runs a fixed sequence. It loads and caches the object's parts, loads
 * the per-axis layout data, measures the total span and binds capped parts to their first end cap.
 * It then scales the positions of free parts by now / last, restores parents, stretches and
 * recenters deforming parts between their caps, lays out repeated parts, and finally shifts the
 * object by half the change in span. The data dictionary and the isZero flag are state shared by
 * every step, so the steps rely on running in this order for the same object. Part lists and
 * layout data are cached per transform (and per axis), and clones made for repeated parts go into
 * both the live and the cached part dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChangeTransform
{
    /// <summary>
    /// Single shared instance whose fields (current object, its parts, isZero) carry over from one
    /// ChangeDeformation call to the next; a call for a different object switches data to that
    /// object's parts.
    /// </summary>
    public class ChangeScale : Singleton<ChangeScale>
    {
        /// <summary>
        /// 风管
        /// </summary>
        public Transform obj;

        /// <summary>
        /// 当前操作的管道
        /// </summary>
        public Transform nowChangeTransfor;
        /// <summary>
        /// 所有风管数据
        /// </summary>
        public Dictionary<string, ChangeDataSave> data = new Dictionary<string, ChangeDataSave>();

        /// <summary>
        /// 需要处理的算法数据
        /// </summary>
        public AlgorithmDataSave algorithmData = new AlgorithmDataSave();
        /// <summary>
        /// 保存物体数据
        /// </summary>
        Dictionary<Transform, Dictionary<string, ChangeDataSave>> saveData = new Dictionary<Transform, Dictionary<string, ChangeDataSave>>();
        /// <summary>
        /// 算法数据
        /// </summary>
        Dictionary<Transform, Dictionary<AxisType, AlgorithmDataSave>> algorithmDataSave = new Dictionary<Transform, Dictionary<AxisType, AlgorithmDataSave>>();
        /// <summary>
        /// 缩放比
        /// </summary>
        public float sc;
        /// <summary>
        /// 轴类型
        /// </summary>
        public ChangeScale.AxisType axis;
        /// <summary>
        /// 改变方位数据
        /// </summary>
        /// <param name="last">上个参数</param>
        /// <param name="now">当前参数</param>
        /// <param name="isForward">向前</param>
        /// <param name="deformationObj">变形物体</param>
        /// <param name="axis">轴</param>
        public void ChangeDeformation(float last, float now, bool? isForward, Transform deformationObj, ChangeScale.AxisType axis)
        {
            // last is the previous value and now the new one for the same dimension; the parts
            // react only to the ratio now / last, and a null isForward leaves the object's own
            // position alone.
            Debug.Log("参数传入：L:" + last + "  N:" + now + "  向前？" + isForward + "   物体：" + deformationObj.name + "  轴：" + axis.ToString());
            // A previous value of zero is replaced by 0.001 so the ratio stays finite; for example
            // last = 0 and now = 100 give a ratio of 100000, which GetMoveLocaPos then treats as
            // 1.
            if (last == 0)
            {
                last = 0.001f;
            }

            // Any value or jump beyond 5000 zeroes both inputs, which makes now equal last, so the
            // change test below rejects the call and nothing moves.
            if (Mathf.Abs(last - now) > 5000 || Mathf.Abs(last) > 5000 || Mathf.Abs(now) > 5000)
            {
                last = 0;
                now = 0;
            }
            // Runs only on a real change with a usable divisor; passing the same value again does
            // nothing.
            if (now != last && Mathf.Abs(last) > 0.0001f) // 必须是真实改变
            {
                Debug.Log("变化：L:" + last + "  N:" + now + "  向前？" + isForward + "   物体：" + deformationObj.name + "  轴：" + axis.ToString());//输出值变化
                // Loads or reuses the child parts of deformationObj into data, then the layout
                // data for this object and axis; both must be in place before the span is measured
                // on the following lines.
                this.AddModelData(deformationObj);//添加数据
                //算法数据

                this.GetAlgorithmData(deformationObj, axis);
                //修改前长度
                var l = GetMaxPos(axis) - GetMinPos(axis);//修改前长度

                // l, measured just above, is the span from the lowest lower face to the highest
                // upper face across all parts before anything moves. Binding parents capped parts
                // to their first end cap so they ride along when the caps are moved.
                AddBinding(axis);//绑定
                // Scales the axis position of each free, non-deforming part by now / last; for
                // last = 100 and now = 150 a part at 40 moves to 60.
                this.MoveLocaPos(now / last, axis);//移动坐标
                // Parents are restored before the isZero check, so an aborted resize still leaves
                // every bound part back under nowChangeTransfor.
                RemoveBinding(axis);//解除绑定

               
                // isZero was set by MoveLocaPos when a moved part would land at zero on the axis;
                // in that case no part was moved, and the stretch and layout steps are skipped.
                if (isZero)
                {
                    Debug.LogError("有0");
                    return;
                }


                //修改变形物质缩放

                this.ChangeDeformationLocaPosAndScale(now / last, axis);

                // Lays out repeated parts with the layout data for this object and axis, after the
                // moved and stretched parts have their new positions.
                Algorithm(algorithmData);
                //修改后长度
                    if (isForward != null)
                    {
                        // Shifts the object itself by half the change in total span measured
                        // before and after the resize.
                        this.MoveParent(deformationObj, l, GetMaxPos(axis) - GetMinPos(axis), axis, isForward == true);//移动父物体
                    }
            }
        }

        /// <summary>
        /// Highest upper face over all parts in data on the axis; it starts at -999, so it returns
        /// -999 when data is empty or every face lies at or below -999.
        /// </summary>
        private float GetMaxPos(AxisType axis)
        {
            float pos = -999;
            for (int i = 0; i < data.Count; i++)
            {
                ChangeDataSave dataSave = data.ElementAt(i).Value;
                // GetTickness acts as a half extent here: position plus or minus thickness gives
                // the two faces of a part.
                float temp = dataSave.GetLocaPosition(axis) + dataSave.GetTickness(axis);
                if (pos < temp)
                {
                    pos = temp;
                }
            }
            return pos;
        }

        /// <summary>
        /// Mirror of GetMaxPos: lowest lower face, starting from 999, so empty data gives 999.
        /// </summary>
        private float GetMinPos(AxisType axis)
        {
            float pos = 999;
            for (int i = 0; i < data.Count; i++)
            {
                ChangeDataSave dataSave = data.ElementAt(i).Value;
                var temp = dataSave.GetLocaPosition(axis) - dataSave.GetTickness(axis);
                if (pos > temp)
                {
                    pos = temp;
                }
            }
            return pos;
        }


        /// <summary>
        /// 移动父物体
        /// </summary>
        private void MoveParent(Transform t, float last, float now, AxisType axis, bool isForward)
        {
            var v = t.localPosition;
            // Example: a span growing from 200 to 260 gives an offset of 30, added to the axis
            // coordinate when forward and subtracted otherwise.
            float offset = (now - last) / 2;
            if (!isForward)
            {
                offset = -offset;
            }
            // Only the chosen axis component changes; the other coordinates keep their values.
            switch (axis)
            {
                case AxisType.X:
                    v.x = v.x + offset;
                    break;
                case AxisType.Y:
                    v.y = v.y + offset;
                    break;
                case AxisType.Z:
                    v.z = v.z + offset;
                    break;
                default:
                    break;
            }
        
            t.localPosition = v;
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        private void AddModelData(Transform deformationObj)
        {
            // Further calls for the same object keep the current data, including clones added by
            // AddPool.
            if (nowChangeTransfor != null && nowChangeTransfor == deformationObj) return;
            nowChangeTransfor = deformationObj;
            var t = deformationObj;
            // Starts from an empty dictionary, then for an object already seen takes the cached
            // one itself, so later additions to data also reach the cache.
            data = new Dictionary<string, ChangeDataSave>();
            if (saveData.ContainsKey(t))
            {
                data = saveData[t];
                return;
            }
            // On a first visit each direct child becomes a part keyed by its name; a later child
            // with a name already used is logged and left out.
            for (int i = 0; i < t.childCount; i++)
            {
                var name = t.GetChild(i).name;
                if (data.ContainsKey(name))
                {
                    Debug.LogError("重复名称");
                    continue;
                }
                // Gives the child a ChangeDataSave if it has none, so GetComponent on the next
                // line finds one.
                AddChangeDataSaveInformation(t.GetChild(i));//添加数据信息
                data.Add(name, t.GetChild(i).GetComponent<ChangeDataSave>());
            }
            // End caps and layout partners per axis are looked up by parent name and child name
            // and resolved to parts through GetEndCap, so this must run after every child is in
            // data.
            for (int i = 0; i < data.Count; i++)
            {
                var key = data.ElementAt(i).Key;
                data[key].xEndCap = (GetEndCap(LoadModelDeformationParameters.GteEndCap(data[key].transform.parent.name, data[key].gameObject.name, AxisType.X)));

                data[key].yEndCap = (GetEndCap(LoadModelDeformationParameters.GteEndCap(data[key].transform.parent.name, data[key].gameObject.name, AxisType.Y)));

                data[key].zEndCap = (GetEndCap(LoadModelDeformationParameters.GteEndCap(data[key].transform.parent.name, data[key].gameObject.name, AxisType.Z)));


                data[key].xAlgorithm = (GetEndCap(LoadModelDeformationParameters.GteAlgorithm(data[key].transform.parent.name, data[key].gameObject.name, AxisType.X)));

                data[key].yAlgorithm = (GetEndCap(LoadModelDeformationParameters.GteAlgorithm(data[key].transform.parent.name, data[key].gameObject.name, AxisType.Y)));

                data[key].zAlgorithm = (GetEndCap(LoadModelDeformationParameters.GteAlgorithm(data[key].transform.parent.name, data[key].gameObject.name, AxisType.Z)));
            }

            // On a first visit the cache gets a copy, so data and saveData[t] are separate
            // dictionaries until the object is selected again; AddPool therefore adds clones to
            // both.
            Dictionary<string, ChangeDataSave> tempData = new Dictionary<string, ChangeDataSave>();
            for (int i = 0; i < data.Count; i++)
            {
                tempData.Add(data.ElementAt(i).Key, data.ElementAt(i).Value);
            }
            saveData.Add(t, tempData);
        }
        /// <summary>
        /// 获取风管数据类
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<ChangeDataSave> GetEndCap(params string[] name)
        {
            // Resolves names against data and keeps their order, since callers read entry 0 and
            // entry 1 as distinct caps. A null array gives an empty list, null names are skipped,
            // and a name missing from data makes the indexer throw KeyNotFoundException.
            List<ChangeDataSave> endcap = new List<ChangeDataSave>();

            if (name != null)
                for (int i = 0; i < name.Length; i++)
                {
                    if (name[i] != null && data[name[i]] != null)
                    {
                        endcap.Add(data[name[i]]);
                    }
                }
            return endcap;
        }


        /// <summary>
        /// 添加风管改变时所需的脚本
        /// </summary>
        /// <param name="t"></param>
        public void AddChangeDataSaveInformation(Transform t)
        {
            // Only a child without the component gets one and has its parameters loaded; an
            // existing component is left as it is.
            if (t.GetComponent<ChangeDataSave>() == null)
            {
                t.gameObject.AddComponent<ChangeDataSave>();

                LoadModelDeformationParameters.AddInformation(t.GetComponent<ChangeDataSave>(), t.name, t.parent.name);
            }
        }
        /// <summary>
        /// 绑定子物体
        /// </summary>
        void AddBinding(AxisType axis)
        {
            // Non-deforming parts with at least one end cap are reparented under their first cap,
            // so when MoveLocaPos moves the caps these parts follow. SetParent keeps the world
            // pose by default, so reparenting alone does not move them.
            for (int i = 0; i < data.Count; i++)
            {

                string name = data.ElementAt(i).Key;
                if (!data[name].GetIsDeformation(axis) && HaveEndCap(data[name].GetEndCap(axis)))
                {
                    data[name].transform.SetParent(data[name].GetEndCap(axis)[0].transform);
                }
            }
        }
        /// <summary>
        /// 解绑子物体
        /// </summary>
        void RemoveBinding(AxisType axis)
        {
            // Uses the same test as AddBinding so every part bound there is returned to
            // nowChangeTransfor.
            for (int i = 0; i < data.Count; i++)
            {

                string name = data.ElementAt(i).Key;
                if (!data[name].GetIsDeformation(axis) && HaveEndCap(data[name].GetEndCap(axis)))
                {
                    data[name].transform.SetParent(nowChangeTransfor);
                }
            }
        }
        /// <summary>
        /// True when the list holds at least one non-null part; null and empty lists give false.
        /// </summary>
        public bool HaveEndCap(List<ChangeDataSave> endCap)
        {
            if (endCap != null && endCap.Count > 0)
            {
                for (int i = 0; i < endCap.Count; i++)
                {
                    if (endCap[i] != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Set by MoveLocaPos and read by ChangeDeformation, ChangeDeformationLocaPosAndScale and
        /// Algorithm to cancel the rest of a resize; it keeps its value until the next MoveLocaPos
        /// call.
        /// </summary>
        bool isZero;
        /// <summary>
        /// 移动坐标
        /// </summary>
        /// <param name="multiplier"></param>
        /// <param name="axis"></param>
        void MoveLocaPos(float multiplier, AxisType axis)
        {
            // Only free parts move here: deforming parts are recentered later, and capped parts
            // follow their caps through binding.
            List<Vector3> newPositions = new List<Vector3>();
            List<string> keys = new List<string>();
            // Cleared on every call so an earlier refused resize does not block this one.
            isZero = false;
            for (int i = 0; i < data.Count; i++)
            {
              
                string name = data.ElementAt(i).Key;
                if (!data[name].GetIsDeformation(axis) && !HaveEndCap(data[name].GetEndCap(axis)))
                {
                   
                    var v = GetMoveLocaPos(data[name].transform, multiplier, axis);
                    newPositions.Add(v);
                    keys.Add(name);
                    // All new positions are computed and checked before any is applied, so a
                    // near-zero coordinate on the resized axis leaves every part unmoved.
                    if (Mathf.Abs(v[(int)axis]) < 0.001f)
                    {
                        Debug.LogError((name + "  有0——" + (Mathf.Abs(v.x) < 0.001f ? "X异常  " : "X正常 ") + v.x + ((Mathf.Abs(v.y) < 0.001f) ? "  Y异常  " : "Y正常 ") + v.y + ((Mathf.Abs(v.z) < 0.001f) ? "  z异常  " : "z正常 ") + v.z));
                        // A part whose axis coordinate scales to near zero blocks the whole
                        // resize; for example a part sitting at 0 on that axis stays at 0 for any
                        // ratio.
                        isZero = true;
                    }
                }
            }
            if (!isZero)
            {
                for (int i = 0; i < keys.Count; i++)
                {
                    data[keys[i]].transform.localPosition = newPositions[i];      
                }
            }
        }
        /// <summary>
        /// 获取不变化物体的变化后坐标
        /// </summary>
        /// <param name="t"></param>
        /// <param name="multiplier"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        private Vector3 GetMoveLocaPos(Transform t, float multiplier, AxisType axis)
        {
            var v = t.localPosition;

            // Ratios above 50000 count as 1 and leave the position unchanged, which catches ratios
            // such as 100000 from a zero last value replaced by 0.001.
            if (multiplier > 50000)

            {
                multiplier = 1;
            }
            switch (axis)
            {
                case AxisType.X:
                    v.x = v.x * multiplier;
                    break;
                case AxisType.Y:
                    v.y = v.y * multiplier;
                    break;
                case AxisType.Z:
                    v.z = v.z * multiplier;
                    break;
            }
            return v;
        }
        /// <summary>
        /// 改变变形物体的缩放和中心坐标
        /// </summary>
        /// <param name="multiplier"></param>
        /// <param name="axis"></param>
        private void ChangeDeformationLocaPosAndScale(float multiplier, AxisType axis)
        {
            // Skipped when MoveLocaPos refused to move anything, so deforming parts stay matched
            // to their unmoved caps.
            if (isZero) return;
            for (int i = 0; i < data.Count; i++)
            {
                string name = data.ElementAt(i).Key;
                if (data[name].GetIsDeformation(axis))
                {
                    GetMoveLocaScale(data[name], multiplier, axis);
                    // Scale is set before position because both computations read the part's
                    // current position; recentering first would change the distances used for the
                    // scale.
                    data[name].transform.localScale = GetMoveLocaScale(data[name], multiplier, axis);

                    data[name].transform.localPosition = GetMoveLocaPos(data[name], multiplier, axis);
                }
            }
        }
        /// <summary>
        /// 改变变形物体的坐标
        /// </summary>
        /// <param name="t"></param>
        /// <param name="multiplier"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        private Vector3 GetMoveLocaPos(ChangeDataSave t, float multiplier, AxisType axis)
        {
            var v = t.transform.localPosition;
            List<ChangeDataSave> endCap = t.GetEndCap(axis);
            float min;
            float max;
            // With two caps the new center lies midway between their inner faces; with one cap the
            // part keeps its own length and sits against that cap's inner face; with none it keeps
            // its center.
            if (endCap.Count >= 2)
            {
                // Example: caps at 0 and 10, each of thickness 1, and a part centered at 5 give
                // inner faces 1 and 9 and a new center of 5.
                min = GetLengthDifference(endCap[0].GetLocaPosition(axis), endCap[0].GetTickness(axis), t.GetLocaPosition(axis));

                max = GetLengthDifference(endCap[1].GetLocaPosition(axis), endCap[1].GetTickness(axis), t.GetLocaPosition(axis));
            }
            else if (endCap.Count == 1)
            {
                min = GetLengthDifference(endCap[0].GetLocaPosition(axis), endCap[0].GetTickness(axis), t.GetLocaPosition(axis));
                // If the inner face lies below the part's center the part extends upward from it
                // by its full length, twice its thickness, otherwise downward.
                if (min < t.GetLocaPosition(axis))
                {
                    max = min + t.GetTickness(axis) * 2;
                }
                else
                {
                    max = min - t.GetTickness(axis) * 2;
                }
            }
            else
            {
                min = t.GetLocaPosition(axis) - t.GetTickness(axis);
                max = t.GetLocaPosition(axis) + t.GetTickness(axis);
            }
            float center = (min + max) / 2;
            switch (axis)
            {
                case AxisType.X:
                    v.x = center;
                    break;
                case AxisType.Y:
                    v.y = center;
                    break;
                case AxisType.Z:
                    v.z = center;
                    break;
            }
            return v;
        }
        /// <summary>
        /// 获取距离差
        /// </summary>
        /// <returns></returns>
        private float GetLengthDifference(float pos, float thickness, float core)
        {
            // Returns the face of a neighbour that looks toward core: its lower face when it lies
            // above core, else its upper face. Example: pos 10, thickness 1, core 5 gives 9; pos 0
            // gives 1.
            if (pos > core)
            {
                return pos - thickness;
            }
            return pos + thickness;
        }
        /// <summary>
        /// 获取风管改变后的尺寸
        /// </summary>
        /// <param name="multiplier"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        private Vector3 GetMoveLocaScale(ChangeDataSave t, float multipliers, AxisType axis)
        {
            var v = t.transform.localScale;

            List<ChangeDataSave> endCap = t.GetEndCap(axis);

            float min;
            // Each half of the new length is the distance from the part's current center to one
            // cap's inner face; a side without a cap instead scales the part's own half length by
            // the ratio.
            if (endCap.Count > 0)
            {
                min = Mathf.Abs(GetLengthDifference(endCap[0].GetLocaPosition(axis), endCap[0].GetTickness(axis), t.GetLocaPosition(axis)) - t.GetLocaPosition(axis));
            }
            else
            {
                min = t.GetTickness(axis) * multipliers;
            }

            float max;
            if (endCap.Count > 1)
            {
                max = Mathf.Abs(GetLengthDifference(endCap[1].GetLocaPosition(axis), endCap[1].GetTickness(axis), t.GetLocaPosition(axis)) - t.GetLocaPosition(axis));
            }
            else
            {
                max = t.GetTickness(axis) * multipliers;
            }
            // The factor is the new length over the old length of twice the thickness. Example:
            // thickness 5, center 5, inner faces at 1 and 12 give halves 4 and 7 and a factor of
            // 11 / 10 = 1.1; with no caps the factor equals the ratio.
            float multiplier = (min + max) / (t.GetTickness(axis) * 2);
            switch (axis)
            {
                case AxisType.X:
                    v.x = v.x * multiplier;
                    break;
                case AxisType.Y:
                    v.y = v.y * multiplier;
                    break;
                case AxisType.Z:
                    v.z = v.z * multiplier;
                    break;
            }
            return v;
        }



        /// <summary>
        /// Layout data is built once per object and axis and reused afterwards, so pool lists grown
        /// by AddPool persist between calls. It reads data, so AddModelData must run first for the
        /// same object.
        /// </summary>
        void GetAlgorithmData(Transform t, AxisType axis)
        {
            if (algorithmDataSave.ContainsKey(t) && algorithmDataSave[t].ContainsKey(axis))
            {
                algorithmData = algorithmDataSave[t][axis];
                return;
            }
            // Parts that GetAlgorithm marks for this axis are collected first; the loop below then
            // adds each part that has a key on this axis to that key's pool.
            AlgorithmDataSave temp = GetAlgorithmDatas(t, axis);
            if (!algorithmDataSave.ContainsKey(t))
            {
                algorithmDataSave.Add(t, null);
            }
            if (algorithmDataSave[t] == null)
            {
                algorithmDataSave[t] = new Dictionary<AxisType, AlgorithmDataSave>();
            }
            if (algorithmDataSave[t].ContainsKey(axis))
            {
                algorithmDataSave[t].Add(axis, null);
            }
            algorithmDataSave[t][axis] = temp;
            algorithmData = temp;

            // Distinct keys are gathered in the order first seen, so InitData runs once per key
            // after all pools are filled.
            List<string> keys = new List<string>();

            for (int j = 0; j < data.Count; j++)
            {
                string key = data.ElementAt(j).Value.GetKey(axis);
                if (key != null)
                {
                    if (keys.IndexOf(key) < 0)
                    {
                        keys.Add(key);
                    }

                    if (!algorithmDataSave[t][axis].algroitmPool.ContainsKey(key))
                    {
                        algorithmDataSave[t][axis].algroitmPool.Add(key, new List<ChangeDataSave>());
                    }
                    algorithmDataSave[t][axis].algroitmPool[key].Add(data.ElementAt(j).Value);
                }
            }

            // Stored in the layout data because Algorithm reads the axis from there, not from its
            // caller.
            algorithmDataSave[t][axis].axis = axis;

            for (int i = 0; i < keys.Count; i++)
            {
                algorithmDataSave[t][axis].InitData(keys[i]);
            }
        }
        /// <summary>
        /// 获取算法数据类型
        /// </summary>
        /// <param name="t"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        AlgorithmDataSave GetAlgorithmDatas(Transform t, AxisType axis)
        {
            // A marked part is added only under a key that the new pool already contains; no keys
            // are created here.
            AlgorithmDataSave algorithmData = new AlgorithmDataSave();
            for (int i = 0; i < data.Count; i++)
            {
                ChangeDataSave dataSave = data.ElementAt(i).Value;
                if (dataSave.GetAlgorithm(axis))
                {
                    string key = dataSave.GetKey(axis);
                    if (key != null && algorithmData.algroitmPool.ContainsKey(key))
                    {
                        algorithmData.algroitmPool[key].Add(dataSave);
                    }
                }
            }
            return algorithmData;
        }
        /// <summary>
        /// //隐藏算法数据物体
        /// </summary>
        void ProtectAlgorithmData()
        {
            // Hides every part in every pool of the current layout data.
            if (algorithmData != null)
            {
                for (int i = 0; i < algorithmData.algroitmPool.Count; i++)
                {
                    var list = algorithmData.algroitmPool.ElementAt(i).Value;
                    for (int j = 0; j < list.Count; j++)
                    {
                        list[j].gameObject.SetActive(false);
                    }
                }
            }
        }
        /// <summary>
        /// 执行算法,显示算法数量
        /// </summary>
        /// <param name="data"></param>
        void Algorithm(AlgorithmDataSave data)
        {
            // Keys are copied into a list first, then each key is laid out in turn.
            if (isZero)
                return;
            List<string> keys = new List<string>();
            for (int i = 0; data.algroitmPool.Count > i; i++)
            {
                keys.Add(data.algroitmPool.ElementAt(i).Key);
            }
            for (int i = 0; i < keys.Count; i++)
            {
                Algorithm(data, keys[i]);
            }


        }
        /// <summary>
        /// 键算法
        /// </summary>
        /// <param name="data"></param>
        /// <param name="key"></param>
        void Algorithm(AlgorithmDataSave data, string key)
        {
            // Each key needs a gap, a reference part (left), the zheng and fu offsets and a pool;
            // if any of them is missing the key's parts are left as they are.
            bool hasGap = false;
            float gap = 0;
            AxisType axis = data.axis;
            if (data.gaps.ContainsKey(key))
            {
                gap = data.gaps[key];
                hasGap = true;
            }
            ChangeDataSave left = null;
            bool hasLeft = false;
            if (data.left.ContainsKey(key))
            {
                left = data.left[key];
                hasLeft = true;
            }
            float zheng = 0;
            bool hasZheng = false;
            if (data.zheng.ContainsKey(key))
            {
                zheng = data.zheng[key];
                hasZheng = true;
            }
            float fu = 0;
            bool hasFu = false;
            if (data.fu.ContainsKey(key))
            {
                fu = data.fu[key];
                hasFu = true;
            }
            List<ChangeDataSave> algorithms = new List<ChangeDataSave>();
            
            bool hasPool = false;
            if (data.algroitmPool.ContainsKey(key))
            {
                 algorithms= data.algroitmPool[key] ;
                 hasPool = true;
            }

            if ( hasGap&  hasLeft && hasZheng && hasFu && hasPool)
            {
                var t = left;
                // upperLimit is the reference part's upper face pulled in by zheng, lowerLimit its lower
                // face moved by fu; the slots are laid out between them.
                var upperLimit = t.GetLocaPosition(axis) + t.GetTickness(axis) - zheng;
                var lowerLimit = t.GetLocaPosition(axis) - t.GetTickness(axis) - fu;

             
                // Slots fit between the two inner limits: span / gap, truncated, plus one.
                // Example: upperLimit = 10, lowerLimit = 0, gap = 3 gives 3 + 1 = 4 slots.
                var count = (int)((upperLimit - lowerLimit) / gap);
                count++;
                // When span / gap truncates to -2 or less count would be negative and becomes 1;
                // when it truncates to -1 count stays 0 and every pooled part is hidden below.
                if (count < 0)
                {
                    count = 1;
                }

                bool isOdd = true;
                if (count % 2 == 0)
                {
                    isOdd = false;
                }
                Debug.Log(string.Format("参考： {0}：({1})\n 中心：{2}+ 偏移 ：{3}+ 距离：{4}/{5}+  位置：({6},{7})", left.gameObject.name, axis.ToString(),left.GetLocaPosition(axis), left.GetTickness(axis), zheng, fu, upperLimit, lowerLimit));
                Debug.Log(string.Format("参数  {0}:\n开始位置：{1}({2})；  结束位置 ：{3}({4});   间距: {5} ;    个数：{6}", key, upperLimit, zheng, lowerLimit, fu, gap, count));
                // algorithms is the same list object as the pool entry, so clones added by AddPool
                // appear in it; the shortfall is computed once as the loop limit because the list
                // grows with each clone.
                if (algorithms.Count < count)
                {
                    //增加算法物体
                    for (int i = count - algorithms.Count, j = 0; j < i; j++)
                    {
                        AddPool(data, key);
                    }
                }
                var indexs = new List<float>();
                // Odd counts put one slot at the middle and the rest at whole gaps to either side;
                // e.g. count 3, middle 5, gap 3 gives 5, 8, 2.
                if (isOdd)
                {
                    float middle = (upperLimit + lowerLimit) / 2;
                    indexs.Add(middle);
                    for (int i = 0; i < (count - 1) / 2; i++)
                    {
                        indexs.Add(middle + (gap) * (i + 1));
                    }

                    for (int i = 0; i < (count - 1) / 2; i++)
                    {
                        indexs.Add(middle - (gap) * (i + 1));
                    }
                }
                else
                {
                    // Even counts leave the middle empty and offset the slots by half a gap; e.g.
                    // count 4, middle 5, gap 3 gives 6.5, 9.5, 3.5, 0.5.
                    float middle = (upperLimit + lowerLimit) / 2;

                    for (int i = 0; i < count / 2; i++)
                    {
                        indexs.Add(middle + gap / 2 + gap * i);
                    }
                    for (int i = 0; i < (count) / 2; i++)
                    {
                        indexs.Add(middle - gap / 2 - gap * i);
                    }
                }
                Debug.Log("当前数：" + count + "  / 位置数：" + indexs.Count + "  /对象数 ：" + algorithms.Count); ;
                // Slots are handed out in list order; pooled parts beyond the slot count are
                // hidden, not destroyed, so they can be shown again when the count grows.
                for (int i = 0; i < algorithms.Count; i++)
                {
                    if (i < indexs.Count)
                    {
                        algorithms[i].SetLocaPosition(axis, indexs[i]);
                        algorithms[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        algorithms[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        void AddPool(AlgorithmDataSave p, string k)
        {
            if (k != null)
                if (p.algroitmPool.ContainsKey(k))
                {
                    // Clones the first part of the key's pool with its parent and local pose;
                    // Instantiate copies its components, so the clone carries its own
                    // ChangeDataSave.
                    GameObject temp = GameObject.Instantiate(p.algroitmPool[k][0].gameObject);
                    // copyNumber is shared across all keys and objects and never reset, so each
                    // clone gets a new suffix.
                    temp.name = (temp.name + "_" + copyNumber++);
                    temp.transform.SetParent(p.algroitmPool[k][0].transform.parent);
                    temp.transform.localPosition = p.algroitmPool[k][0].transform.localPosition;
                    temp.transform.localRotation = p.algroitmPool[k][0].transform.localRotation;

                    temp.transform.localScale = p.algroitmPool[k][0].transform.localScale;
                    p.algroitmPool[k].Add(temp.GetComponent<ChangeDataSave>());
                    if (!data.ContainsKey(temp.name))
                    {
                        data.Add(temp.name, temp.GetComponent<ChangeDataSave>());
                    }
                    // Checked separately from data because after a first visit the cache is a
                    // different dictionary, while on later visits both refer to the same one, and
                    // ContainsKey prevents a second add.
                    if (!saveData[nowChangeTransfor].ContainsKey(temp.name))
                    {
                        saveData[nowChangeTransfor].Add(temp.name, temp.GetComponent<ChangeDataSave>());
                    }
                }
        }


        /// <summary>
        /// 轴
        /// </summary>
        public enum AxisType
        {
            /// <summary>
            /// The numeric values 0, 1 and 2 are used as Vector3 indices in MoveLocaPos, so X, Y
            /// and Z must stay in this order.
            /// </summary>
            X,
            Y,
            Z
        }
        private int copyNumber = 0;
    }

}
