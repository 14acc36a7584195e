/*
 * Fills deformation components from the deformation CSV table. OnInitialized caches the column
 * headers, and SetAndCreateComponent uses them as child names to look up the model's deformation
 * handles.
 */
using System.Data;
using UnityEngine;

namespace ECS
{
    public class DeformationTable : BaseTable<DeformationComponent>
    {
        //表格的数据临时存储处，添加组件时要用到，可以列举所有数据的情况
        protected DataTable dataTable;
        protected DataRow row;
        private string[] modelParts;

        public override void OnInitialized(ComponentArray<DeformationComponent> t_componentA)
        {
            base.OnInitialized(t_componentA);
            dataTable = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.DeformationComponent);
            // Holds the header names indexed like the row's cells, so modelParts[i] names column
            // i.
            modelParts = new string[dataTable.Columns.Count];
            for (int i = 0; i < modelParts.Length; i++)
            {
                modelParts[i] = dataTable.Columns[i].ToString();
            }

        }

        public override DeformationComponent SetAndCreateComponent(Entity entity, Transform modelObj)
        {
            row = dataTable.Rows.Find(entity.ModelTableID);

            if(row != null)
            {
                var t_comp = _componentArray.GetTheUselessComponent(entity);

                t_comp.FunctionID = row["FunctionID"].ToString();

                // Columns from index 5 onward feed the indexer at i - 5. Column 5 fills slot 0,
                // column 16 fills slot 11, and later columns land in the indexer's ignored default
                // case.
                for (int i = 5; i < row.ItemArray.Length; i++)
                {
                    // The cell's content matters only for being non-empty, because the child
                    // searched for is named by the column header. A blank cell leaves that slot
                    // untouched.
                    if(row[i].ToString().Length > 0)
                    {
                        t_comp[i - 5] = modelObj.transform.Find(modelParts[i]);
                    }
                }
                t_comp.OnEnable(entity);

                return t_comp;
            }

            return null;
        }

    }
}
