/*
 * Builds adsorption components from CSV rows matched by an entity's ModelTableID. OnInitialized
 * must run first, because it stores the pool and loads the table that SetAndCreateComponent
 * searches. A matching row fills a pooled component's numeric fields and interface root, and an
 * entity with no row gets null.
 */
using System.Data;
using UnityEngine;

namespace ECS
{
    public class AdsorptionTable : BaseTable<AdsorptionComponent>
    {
        //表格的数据临时存储处，添加组件时要用到，可以列举所有数据的情况
        protected DataTable dataTable;
        protected DataRow row;

        public override void OnInitialized(ComponentArray<AdsorptionComponent> t_componentA)
        {
            base.OnInitialized(t_componentA);
            dataTable = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.AdsorptionComponent);

        }

        public override AdsorptionComponent SetAndCreateComponent(Entity entity, Transform modelObj)
        {
            // Find looks up the row by the table's primary key, so an ID with no row returns null
            // and takes no pool slot.
            row = dataTable.Rows.Find(entity.ModelTableID);
            if(row != null)
            {
                

                AdsorptionComponent t_comp = _componentArray.GetTheUselessComponent(entity);

                // An empty or non-numeric cell makes TryParse write 0 into the field.
                int.TryParse(row[("InterfaceNum")].ToString(), out t_comp.InterfaceNum);
                int.TryParse(row["SelfMatchType"].ToString(), out t_comp.SelfMatchType);
                int.TryParse(row["MaxMatchNum"].ToString(), out t_comp.MaxMatchNum);

                byte.TryParse(row[("InterfaceType")].ToString(), out var t_byte);
                t_comp.InterfaceType = t_byte;

                // Find returns null when the model has no direct child with that name.
                t_comp.InterfaceRoot = modelObj.transform.Find("接口");

                t_comp.OnEnable(entity);
                return t_comp;
            }

            return null;
        }

    }
}
