/*
 * Creates and resets pooled transform components from the transform CSV table. A row found by
 * ModelTableID supplies the default size, the move-direction tag and up to three UI component
 * names. Without a row, the component is still enabled with size one, unit scale and zero
 * rotation.
 */
using UnityEngine;
using System.Data;

namespace ECS
{
    public class TransformTable : BaseTable<TransformComponent>
    {
        //表格的数据临时存储处，添加组件时要用到，可以列举所有数据的情况
        protected DataTable dataTable;
        protected DataRow row;

        public override void OnInitialized(ComponentArray<TransformComponent> t_componentA)
        {
            base.OnInitialized(t_componentA);
            dataTable = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent);

        }

        public override TransformComponent SetAndCreateComponent(Entity t_entity, Transform modelObj)
        {
            row = dataTable.Rows.Find(t_entity.ModelTableID);

            if(row != null)
            {
                var t_vecInt = Vector3Int.one;
                int t_intVa = 0;
                // Blank or non-numeric size cells give 0 for that axis; for example, SizeX "120"
                // with an empty SizeY gives (120, 0, z).
                int.TryParse(row["SizeX"].ToString(), out t_intVa);
                t_vecInt.x = t_intVa;
                int.TryParse(row["SizeY"].ToString(), out t_intVa);
                t_vecInt.y = t_intVa;
                int.TryParse(row["SizeZ"].ToString(), out t_intVa);
                t_vecInt.z = t_intVa;
                TransformComponent t_comp = _componentArray.GetTheUselessComponent(t_entity);

                // OnEnable runs before the size reset, so _modelSize is first cached from the
                // previous Size value and then refreshed by the Size subscription if the new
                // default differs.
                t_comp.OnEnable(t_entity);

                t_comp.ResetTheModelsDefaultSize(t_vecInt);

                // Assigning the reactive values resets rotation and scale on the model; UniRx
                // sends no notification when the value is unchanged.
                t_comp.EulerAngles.Value = Vector3Int.zero;
                t_comp.Scale.Value = Vector3.one;

                string t_intVaStr = row["DirTag"].ToString();
                byte.TryParse(t_intVaStr, out t_comp.IsHadTheMoveDir);

                if(t_comp.UIInteractionComponents.Count > 0)
                {
                    t_comp.UIInteractionComponents.Clear();
                }
                // UI names are read in order, and the chain stops at the first blank cell, so
                // UICompontent3 is ignored whenever UICompontent2 is blank.
                t_intVaStr = row["UICompontent1"].ToString();
                if(t_intVaStr.Length > 0)
                {
                    t_comp.UIInteractionComponents.Add(t_intVaStr);

                    // 如果要添加组件到当前实体，可以告知该实体需要添加的组件
                    t_intVaStr = row["UICompontent2"].ToString();
                    if (t_intVaStr.Length > 0)
                    {
                        t_comp.UIInteractionComponents.Add(t_intVaStr);

                        // 如果要添加组件到当前实体，可以告知该实体需要添加的组件
                        t_intVaStr = row["UICompontent3"].ToString();
                        if (t_intVaStr.Length > 0)
                        {
                            t_comp.UIInteractionComponents.Add(t_intVaStr);
                        }
                    }
                }
                //还是不要在初始化的时候逐一计算其他组件的数据了，
                //后续系统刷新时，逐帧计算每个驱动组件中需要的浮点数据比较好

                return t_comp;
            }

            // With no matching row, the entity still gets an enabled component whose default size
            // is one hundredth of a unit per axis.
            TransformComponent t_transCom = _componentArray.GetTheUselessComponent(t_entity);
            t_transCom.OnEnable(t_entity);
            t_transCom.ResetTheModelsDefaultSize(Vector3Int.one);
            t_transCom.Scale.Value = Vector3.one;//默认的模型长度是1，是以米为单位，右侧距离信息也是
            t_transCom.EulerAngles.Value = Vector3Int.zero;
            if(t_transCom.UIInteractionComponents.Count > 0)
            {
                t_transCom.UIInteractionComponents.Clear();
            }
            return t_transCom;
        }

    }
}
