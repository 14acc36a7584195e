/*
 * Fills pooled animator components from the animator CSV table, matching rows by the entity's
 * ModelTableID. OnInitialized must first load the table and store the pool, and an entity with no
 * row gets null.
 */
using System.Data;

namespace ECS
{
    public class AnimatorTable : BaseTable<AnimatorComponent>
    {
        //表格的数据临时存储处，添加组件时要用到，可以列举所有数据的情况
        protected DataTable dataTable;
        protected DataRow row;

        public override void OnInitialized(ComponentArray<AnimatorComponent> t_componentA)
        {
            base.OnInitialized(t_componentA);
            dataTable = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.AnimatorComponent);

        }

        public override AnimatorComponent SetAndCreateComponent(Entity entity, UnityEngine.Transform modelObj )
        {
            row = dataTable.Rows.Find(entity.ModelTableID);

            if(row != null)
            {
                AnimatorComponent t_comp = _componentArray.GetTheUselessComponent(entity);
                // A new three-slot array is made on every fill, so a reused component never keeps
                // speeds from its earlier owner.
                t_comp.Speeds = new int[3];
                int t_intVa = 0;
                t_comp.AnimtorFunc = row["AnimatorFunc"].ToString();
                for (int i = 0; i < 3; i++)
                {
                    t_intVa = 0;
                    // Columns Speed1 to Speed3 go to Speeds[0] to Speeds[2], and a blank or
                    // non-numeric cell leaves 0; for example, an empty Speed2 gives Speeds[1] = 0.
                    int.TryParse(row[$"Speed{i + 1}"].ToString(), out t_intVa);

                    t_comp.Speeds[i] = t_intVa;
                }
                t_comp.OnEnable(entity);
                return t_comp;       
            }

            return null;
        }

    }
}
