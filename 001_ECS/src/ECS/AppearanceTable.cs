/*
 * Fills pooled appearance components from the appearance CSV table. A row matched by ModelTableID
 * sets the main-colour flag and up to two part names, and OnInitialized must have loaded the table
 * first.
 */
using System.Data;

namespace ECS
{
    public class AppearanceTable : BaseTable<AppearanceComponent>
    {
        //表格的数据临时存储处，添加组件时要用到，可以列举所有数据的情况
        protected DataTable dataTable;
        protected DataRow row;

        public override void OnInitialized(ComponentArray<AppearanceComponent> t_componentA)
        {
            base.OnInitialized(t_componentA);
            dataTable = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.AppearanceComponent);

        }

        public override AppearanceComponent SetAndCreateComponent(Entity entity, UnityEngine.Transform modelObj)
        {
            row = dataTable.Rows.Find(entity.ModelTableID);
            if(row != null)
            {
                var t_comp = _componentArray.GetTheUselessComponent(entity);

                // Any non-empty text counts as having a main colour, so even a cell reading 0 sets
                // the flag to true; only a blank cell gives false.
                string t_data = row["HasMainColor"].ToString();

                if(t_data.Length == 0)
                {
                    t_comp._IsHasMainColor = false;
                }
                else
                {
                    t_comp._IsHasMainColor = true;
                }

                t_data = row["Name1"].ToString();
                if(t_data.Length > 0)
                {
                    t_comp._PartsNames.Add(t_data);
                }
                else
                {
                    // When Name1 is blank, the component is returned at once, without reading
                    // Name2 and without calling OnEnable.
                    return t_comp;
                }

                // Name2 is read only after Name1 has been added.
                t_data = row["Name2"].ToString();
                if(t_data.Length > 0)
                {
                    t_comp._PartsNames.Add(t_data);
                }

                t_comp.OnEnable(entity);

                return t_comp;
            }
            
            return null;

        }

    }
}
