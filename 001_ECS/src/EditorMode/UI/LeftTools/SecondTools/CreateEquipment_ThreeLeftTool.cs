/*
 * Equipment creation tool: it offers three model types in the page dropdown, filters the model
 * table by the chosen type and asks the equipment manager to create the picked model.
 */
using EditorMode.UI.Resource;

namespace EditorMode.UI.LeftTools.SecondTools
{
    public class CreateEquipment_ThreeLeftTool : CreateModel_ThreeLeftTool
    {
        // 初始化
        public override void OnInitializedUI(ModelPage_SecondLevelTool t)
        {
            base.OnInitializedUI(t);
            _modelType = new[] {"输送类", "搬运类", "货架"};
            // One slot for each column of the Models table.
            _tableData = new string[Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Columns.Count];
        }

        public override void OnEnterUI(UIItem_ImageText t_uiItem)
        {
            base.OnEnterUI(t_uiItem);
            _modelPageControl.Call_ResetTheOptionDataOfDropDown(_modelType);
        }

        // 通知物体管理器创建物体
        protected override void CreateTheSelectedModel(string t_modelName)
        {
            _secondLevelTool._GameMainManager._EquipmentManager.Call_CreateTheModel(t_modelName);
        }

        // 获得类型选中表头的筛选内容
        protected override string GetTheSelectedTypeOfTableData(int t_selectedIndex)
        {
            // Builds a filter such as "MODELTYPE = '货架'" for index 2.
            return "MODELTYPE = '" + _modelType[t_selectedIndex] + "'";
        }
    }
}
