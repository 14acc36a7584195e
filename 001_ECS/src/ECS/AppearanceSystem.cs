/*
 * Keeps the AppearanceComponent of every registered entity and a system-wide main colour held in a
 * UniRx ColorReactiveProperty, which GetTheGlobalColorOfSystem hands out so subscribers see each
 * change. Components flagged _IsHasMainColor are painted with that colour at colour index 0 when
 * they are added and again whenever SetTheMainColorOfAllEntity runs. Colouring a single entity
 * uses the component last picked by OnEvent_MouseClick when it belongs to that entity. The
 * colour's red, green and blue channels are written to and read back from a binary stream.
 */
using ECS.DeformationFuncs;
using System;
using System.Collections.Generic;
using System.IO;
using UniRx;
using UnityEngine;

namespace ECS
{
    public class AppearanceSystem : BaseSystem
    {
        public Dictionary<uint, AppearanceComponent> Entities;

        /// <summary>
        /// OnInitialized and ClearData both set this to RGBA (1, 0.6, 0.05, 1).
        /// </summary>
        private ColorReactiveProperty _globalColor = new ColorReactiveProperty();
        private AppearanceComponent _currSelectedComp;

        public override void OnInitialized()
        {
            base.OnInitialized();
            Signature = GlobalMath.ModifyBit(Signature, (int)Coordinator.E_SystemType.AppearanceSystem, 1);
            Entities = new Dictionary<uint, AppearanceComponent>((int)GlobalData.MaxEntity);
            _globalColor.Value = new Color(1f, 0.6f, 0.05f, 1f);
        }

        public override bool IsContainsTheEntity(uint t_entityID)
        {
            return Entities.ContainsKey(t_entityID);
        }

        public override void AddEntity(Entity t_entity)
        {
            base.AddEntity(t_entity);

            var l_appearance = Singleton<Coordinator>.Instance.GetComponent<AppearanceComponent>(t_entity);
            // Dictionary.Add throws if the ID is already registered, so each entity may be added
            // only once before it is removed.
            Entities.Add(t_entity.ID, l_appearance);

            if (l_appearance._IsHasMainColor)
            {
                l_appearance.SetThePartsColor(_globalColor.Value, 0);
            }
        }

        public override void RemoveEntity(Entity t_entity)
        {
            if (Entities.ContainsKey(t_entity.ID))
            {
                Entities.Remove(t_entity.ID);
            }
        }

        public ColorReactiveProperty GetTheGlobalColorOfSystem()
        {
            return _globalColor;
        }

        public void SetTheGlobalColorOfSystem(Color t_globalColor)
        {
            _globalColor.Value = t_globalColor;
        }

        public void SetTheMainColorOfAllEntity(Color t_globalColor)
        {
            GlobalData.isChanged = true;
            SetTheGlobalColorOfSystem(t_globalColor);

            // Only components flagged _IsHasMainColor are repainted; other components keep their
            // colours.
            foreach (var item in Entities.Values)
            {
                if (item._IsHasMainColor)
                {
                    item.SetThePartsColor(_globalColor.Value, 0);
                }
            }
        }

        public void SetTheColorOfEntity(Entity t_entity, Color t_targetColor, int t_colorIndex)
        {
            GlobalData.isChanged = true;
            // With no selection, or with a selection that belongs to another entity, the component
            // is looked up by ID; that indexer throws KeyNotFoundException for an unregistered
            // entity.
            if (_currSelectedComp == null)
            {
                Entities[t_entity.ID].SetThePartsColor(t_targetColor, t_colorIndex);
                return;
            }

            if (_currSelectedComp.Owner.ID == t_entity.ID)
            {
                _currSelectedComp.SetThePartsColor(t_targetColor, t_colorIndex);
            }
            else
            {
                Entities[t_entity.ID].SetThePartsColor(t_targetColor, t_colorIndex);
            }
        }

        public void SetTheColorOfEntity(uint t_entityID, Color t_targetColor, int t_colorIndex)
        {
            GlobalData.isChanged = true;
            if (_currSelectedComp == null)
            {
                Entities[t_entityID].SetThePartsColor(t_targetColor, t_colorIndex);
                return;
            }

            if (_currSelectedComp.Owner.ID == t_entityID)
            {
                _currSelectedComp.SetThePartsColor(t_targetColor, t_colorIndex);
            }
            else
            {
                Entities[t_entityID].SetThePartsColor(t_targetColor, t_colorIndex);
            }
        }

        public override void ClearData()
        {
            base.ClearData();
            Entities.Clear();
            SetTheGlobalColorOfSystem(new Color(1f, 0.6f, 0.05f, 1f));
        }

        /// <summary>
        /// 鼠标点击(被GraphicsFacade调用)；
        /// </summary>
        /// <param name="t_transC">传入的组件需赋予带颜色的赋值父物体；</param>
        public bool OnEvent_MouseClick(TransformComponent t_transC)
        {
            // TryGetValue writes null when the ID is missing, so clicking an entity without an
            // appearance clears the selection.
            return Entities.TryGetValue(t_transC.Owner.ID, out _currSelectedComp);
        }

        #region 文件流读取方法
        public void WriteTheDataToFile(FileStream fs)
        {
            var l_color = _globalColor.Value;
            // Writes 12 bytes: red, green, then blue, each a 4-byte float in BitConverter's
            // machine byte order. Alpha is not stored.
            fs.Write(BitConverter.GetBytes(l_color.r), 0, sizeof(float));
            fs.Write(BitConverter.GetBytes(l_color.g), 0, sizeof(float));
            fs.Write(BitConverter.GetBytes(l_color.b), 0, sizeof(float));
        }

        public void ReadTheDataFromFile(byte[] t_datas, ref int t_binStartIndex)
        {
            Color l_color = new Color();
            // Reads the same 12 bytes in the same order and moves the caller's index past them;
            // alpha is always restored as 1.
            l_color.r = BitConverter.ToSingle(t_datas, t_binStartIndex);
            t_binStartIndex +=sizeof(float);
            l_color.g = BitConverter.ToSingle(t_datas, t_binStartIndex);
            t_binStartIndex += sizeof(float);
            l_color.b = BitConverter.ToSingle(t_datas, t_binStartIndex);
            t_binStartIndex += sizeof(float);
            l_color.a = 1f;

            SetTheGlobalColorOfSystem(l_color);
        }
        #endregion
    }
}
