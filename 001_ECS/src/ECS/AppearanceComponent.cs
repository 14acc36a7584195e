/*
 * Lets an entity's named parts be recoloured and later restored. Names in _PartsNames are matched
 * against the owner's TransformComponent.SelfMaterials by material name. _PartsMats, _PartsColors
 * and _partDefaultColors stay index-aligned with those names and hold each part's material, its
 * current "_AlbedoColor", and the colour to restore. OnEnable clears the default cache and
 * resolves the parts, so the names must be set before it runs; OnDisable restores the cached
 * colours and empties the lists. Each colour setter writes both the material and the reactive
 * list, then asks the TransformComponent to refresh through GetTheDefaultColorOfMeshs.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace ECS
{
    public class AppearanceComponent : BaseComponent
    {

        /// <summary>
        /// 当前物体的改变的零件名字，需设置工厂值(用于UI文本到模型部件的组件)
        /// </summary>
        public List<string> _PartsNames = new List<string>(2);


        /// <summary>
        /// 更换的颜色
        /// </summary>
        public ReactiveCollection<Color> _PartsColors = new ReactiveCollection<Color>();


        /// <summary>
        /// 参考的材质组
        /// </summary>
        public List<Material> _PartsMats = new List<Material>(2);


        public bool _IsHasMainColor;//该物体是否有主颜色


        MeshRenderer t_meshR;

        /// <summary>
        /// 缓存各部件的颜色值
        /// </summary>
        private List<Color> _partDefaultColors;

        public override void OnEnable(Entity t_entity)
        {
            // Owner has to be set first, because UpdateThePartsMats uses it to find the owner's
            // TransformComponent.
            base.OnEnable(t_entity);
            // The cache is created once and cleared on later enables, so UpdateThePartsMats
            // re-adds every default from the materials as they are now.
            if (_partDefaultColors == null)
            {
                _partDefaultColors = new List<Color>(2);
            }
            else
            {
                _partDefaultColors.Clear();
            }
            // With no names filled in, every list stays empty and nothing can be recoloured.
            UpdateThePartsMats();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            //还原材质
            for(int i=0;i< _partDefaultColors.Count;i++)
            {
                // This restore has to run before the lists are cleared below, because it reads
                // _PartsMats by index; null slots from unresolved names are skipped.
                if (_PartsMats[i] != null)
                    _PartsMats[i].SetColor("_AlbedoColor", _partDefaultColors[i]);
            }

            // Names, materials and colours are emptied here, but the default cache is left for the
            // next OnEnable to clear; clearing _PartsColors also notifies its observers.
            _PartsNames.Clear();
            _PartsMats.Clear();
            _PartsColors.Clear();
        }

        /// <summary>
        /// 设置某个部位的颜色值
        /// </summary>
        /// <param name="t_targetColor"></param>
        /// <param name="t_colorIndex"></param>
        /// <returns></returns>
        public bool SetThePartsColor(Color t_targetColor, int t_colorIndex)
        {
            // Returns false and changes nothing when the index is past the material list or points
            // at an unresolved part.
            if (t_colorIndex >= _PartsMats.Count || _PartsMats[t_colorIndex] == null)
            {
                return false;
            }
            _PartsMats[t_colorIndex].SetColor("_AlbedoColor", t_targetColor);
            // Writing through the ReactiveCollection indexer replaces the element, so observers of
            // _PartsColors receive the new colour.
            _PartsColors[t_colorIndex] = t_targetColor;

            Singleton<Coordinator>.Instance.GetComponent<TransformComponent>(Owner).GetTheDefaultColorOfMeshs();

            return true;
        }



        /// <summary>
        /// （调用用于外观组件的方法专用）设置颜色值,
        /// 重载方法中部分：[If(管理器方法传递的参数)(SetTheParameter)==SetTheUIParameter]，会将管理器传递进来的子节点变换方法传递调用至此
        /// </summary>
        /// <param name="t_ParameterName"></param>
        /// <param name="t_index"></param>
        /// <param name="t_value"></param>
        /// <param name="t_OffsetDir">是否是递增偏移</param>
        public void Call_SetTheUIParameter(string t_ParameterName, string t_index, string t_value, bool t_OffsetDir)
        {
            //如果是颜色的设置
            if (t_ParameterName == "Color")
            {
                int t_Index = 0;
                // Only "Color" is handled and other parameter names do nothing; an index string
                // that fails to parse leaves t_Index at 0, so the first part is changed.
                int.TryParse(t_index, out t_Index);

                //避免越界
                if (t_Index >= _PartsMats.Count || _PartsMats[t_Index] == null)
                {
                    return;
                }

                // The step is applied to the material's current colour, not to _PartsColors, so
                // the material is what is read here.
                Color t_dstColor = _PartsMats[t_Index].GetColor("_AlbedoColor");
                Color t_stepColor = GlobalMath.TransformStringToColor(t_value);

                // Unity colours add and subtract per channel, alpha included, with no clamping.
                // For example, (0.5,0.5,0.5,1) with a step of (0.1,0,0,0) becomes (0.6,0.5,0.5,1)
                // when t_OffsetDir is true and (0.4,0.5,0.5,1) when it is false.
                t_dstColor = t_OffsetDir ? t_dstColor + t_stepColor : t_dstColor - t_stepColor;
                _PartsMats[t_Index].SetColor("_AlbedoColor", t_dstColor);
                _PartsColors[t_Index] = t_dstColor;
                Singleton<Coordinator>.Instance.GetComponent<TransformComponent>(Owner).GetTheDefaultColorOfMeshs();
            }
        }



        /// <summary>
        /// 还原选中物体的颜色（颜色被调用得时候，需要使用该方法）
        /// </summary>
        public void OnResetTheMatColorToDefault()
        {
            // Only the cached defaults are written back into the materials; _PartsColors keeps the
            // changed values and no mesh refresh is requested.
            for (int i = 0; i < _partDefaultColors.Count; i++)
            {
                if (_PartsMats[i] != null)
                    _PartsMats[i].SetColor("_AlbedoColor", _partDefaultColors[i]);
            }
        }

        /// <summary>
        /// 更新并设置部件物体，主要是得到部分模型物体（可将野色改变）
        /// </summary>
        public void UpdateThePartsMats()
        {
            // Resizes materials and colours to match the names. New slots start as null and white.
            // Extra slots are removed from the end backwards so each RemoveAt index is still
            // valid. For example, 3 names with 1 material add two null/white slots, while 1 name
            // with 3 materials removes indices 2 and then 1.
            if (_PartsNames.Count != _PartsMats.Count)
            {
                if (_PartsNames.Count > _PartsMats.Count)
                {
                    for (int i = _PartsMats.Count; i < _PartsNames.Count; i++)
                    {
                        _PartsMats.Add(null);
                        _PartsColors.Add(Color.white);
                    }
                }
                else
                {
                    for (int i = _PartsMats.Count - 1; i >= _PartsNames.Count; i--)
                    {
                        _PartsMats.RemoveAt(i);
                        _PartsColors.RemoveAt(i);
                        if (i < _partDefaultColors.Count)
                            _partDefaultColors.RemoveAt(i);
                    }
                }
            }

            TransformComponent t_transformc = Singleton<Coordinator>.Instance.GetComponent<TransformComponent>(Owner);
            for (int i = 0; i < _PartsNames.Count; i++)
            {
                Material t_targetMat = GetTheMaterialByName(t_transformc, _PartsNames[i]);
                if (t_targetMat == null)
                {
                    // A name with no matching material leaves a null slot and a placeholder default
                    // colour keeps the indices aligned.
                    _PartsMats[i] = null;
                    if (i >= _partDefaultColors.Count)
                        _partDefaultColors.Add(_PartsColors[i]);
                    continue;
                }
                else
                {
                    _PartsMats[i] = t_targetMat;
                    // A resolved part's current albedo becomes its reactive colour and, just
                    // below, its default too.
                    _PartsColors[i] = _PartsMats[i].GetColor("_AlbedoColor");
                    //保存初始的颜色
                    if (i < _partDefaultColors.Count)
                    {
                        // The default is refreshed from the material when it is found.
                        _partDefaultColors[i] = _PartsColors[i];
                    }
                    else
                    {
                        _partDefaultColors.Add(_PartsColors[i]);
                    }
                }
            }
        }



        /// <summary>
        /// 更新分区域材质
        /// </summary>
        public void UpdateAndSetThePartsMats()
        {
            // The same resizing as in UpdateThePartsMats, except that _partDefaultColors is not
            // trimmed.
            if (_PartsNames.Count != _PartsMats.Count)
            {
                if (_PartsNames.Count > _PartsMats.Count)
                {
                    for (int i = _PartsMats.Count; i < _PartsNames.Count; i++)
                    {
                        _PartsMats.Add(null);
                        _PartsColors.Add(Color.white);
                    }
                }
                else
                {
                    for (int i = _PartsMats.Count - 1; i >= _PartsNames.Count; i--)
                    {
                        _PartsMats.RemoveAt(i);
                        _PartsColors.RemoveAt(i);
                    }
                }
            }

            TransformComponent t_transformc = Singleton<Coordinator>.Instance.GetComponent<TransformComponent>(Owner);

            // Colours flow the other way here: the stored _PartsColors are pushed into the
            // resolved materials rather than read from them, so a newly added white slot paints
            // its part white.
            for (int i = 0; i < _PartsNames.Count; i++)
            {
                Material t_targetMat = GetTheMaterialByName(t_transformc, _PartsNames[i]);
                if (t_targetMat == null)
                {
                    _PartsMats[i] = null;
                    continue;
                }
                else
                {
                    _PartsMats[i] = t_targetMat;
                    _PartsMats[i].SetColor("_AlbedoColor", _PartsColors[i]);
                }
            }
            // The refresh runs once after the loop, even when no part was resolved.
            t_transformc.GetTheDefaultColorOfMeshs();
        }

        /// <summary>
        /// Checks all direct children first, then recurses into each child that has children, and
        /// returns the first exact-name match. A direct child named X therefore wins over a deeper
        /// X. Returns null when nothing matches.
        /// </summary>
        private Transform GetTheTransformByName(Transform t_obj, string t_name)
        {
            Transform t_tranf = null;
            for (int i = 0; i < t_obj.childCount; i++)
            {
                t_tranf = t_obj.GetChild(i);
                if (t_name == t_tranf.name)
                {
                    return t_tranf;
                }
            }

            for (int i = 0; i < t_obj.childCount; i++)
            {
                t_tranf = t_obj.GetChild(i);
                if (t_tranf.childCount != 0)
                {
                    t_tranf = GetTheTransformByName(t_tranf, t_name);
                    if (t_tranf != null)
                    {
                        return t_tranf;
                    }
                }
            }
            return null;
        }

        private Material GetTheMaterialByName(TransformComponent t_transformC, string t_name)
        {
            //变更设置为集合里面获取，在注册的时候一定要记得把材质添加进来，可以使用Material中的name获取指定名称的材质实例
            Material t_material = null;
            // A linear search in list order: the first material whose name equals t_name exactly
            // is returned, and an empty list or no match gives null.
            for (int i = 0; i < t_transformC.SelfMaterials.Count; i++)
            {
                t_material = t_transformC.SelfMaterials[i];
                if (t_material.name == t_name)
                {
                    return t_material;
                }
            }
            return null;
        }


    }
}
