/*
 * Drives the third-level model menu of the left toolbar. Picking a dropdown entry queries the
 * Models CSV table with the filter from GetTheSelectedTypeOfTableData and creates one draggable
 * button per matching row, labelled with column 2. Starting a drag on a button copies that row
 * into _tableData, creates the model named by column 2 and starts a gizmo operation. Dragging
 * moves the gizmo to where the mouse ray hits the floor layer, and ending the drag finishes the
 * operation. The button counts are kept so the next selection, or leaving the tool, removes the
 * buttons that were added.
 */
using EditorMode.UI.Resource;
using System.Data;
using UnityEngine;

namespace EditorMode.UI.LeftTools.SecondTools
{
    public class CreateModel_ThreeLeftTool: CreateBaseModel_ThreeLeftTool
    {
        protected TransformGizmos _transformGizmos;
        private System.Action<int> _startAction_ThreeLevel;
        private System.Action _dragingAction_ThreeLevel;
        private System.Action _endDragAction_ThreeLevel;

        private Tools.ViewWinTool _viewWinTool;
        protected int _hitLayer;
        private Ray _ray;
        private RaycastHit _rayHit;
        /// <summary>
        /// The floor position already applied to the gizmo during this drag. _currModelPos holds
        /// the mouse position first, then the hit point, then the per-frame change.
        /// </summary>
        private Vector3 _lastModelPos;
        private Vector3 _currModelPos;

        protected string[] _modelType;
        protected DataRow[] r_DataRows;
        protected string[] _tableData;
        protected int _currThreeBtnNum;
        protected int _currMenuBtnNum;

        public override void OnInitializedUI(ModelPage_SecondLevelTool t)
        {
            base.OnInitializedUI(t);
            _transformGizmos = _secondLevelTool._ToolBarControl._TransformGizmos;

            // Sized once to the table's column count, so each drag start can copy a whole row
            // without allocating.
            _tableData = new string[Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Columns.Count];
            _currThreeBtnNum = 0;
        }

        public override void OnEnterUI(UIItem_ImageText t_uiItem)
        {
            base.OnEnterUI(t_uiItem);
            if (!_modelPageControl._selfTransform.gameObject.activeSelf)
            {
                _modelPageControl._selfTransform.gameObject.SetActive(true);
            }
            _modelPageControl.Call_ResetTheOptionDataOfDropDown(_modelType);
        }

        public override void OnExitUI()
        {
            base.OnExitUI();

            _secondLevelTool._ToolBarControl.Call_RemoveTheLastBtnTextItems(_currMenuBtnNum);
            _currThreeBtnNum = 0;
            _currMenuBtnNum = 0;
        }

        public override void Call_SwitchIndexOfTheDropdown(int t_selectedIndex)
        {
            // Removes the previous selection's buttons before new ones are added; zero means none
            // were added yet.
            if (_currThreeBtnNum != 0)
            {
                _modelPageControl._ToolBarControl.Call_RemoveTheLastBtnTextItems(_currThreeBtnNum);
            }

            string selectedType = GetTheSelectedTypeOfTableData(t_selectedIndex);
            // DataTable.Select takes a filter expression, so subclasses change which rows appear
            // by overriding GetTheSelectedTypeOfTableData.
            r_DataRows = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Select(selectedType);
            _currThreeBtnNum = r_DataRows.Length;
            string[] t_btnNames = new string[r_DataRows.Length];
            for (int i = 0; i < r_DataRows.Length; i++)
            {
                t_btnNames[i] = r_DataRows[i][2].ToString();
            }
            _currMenuBtnNum = t_btnNames.Length;
            Call_GenerateTheMenuBtn(t_btnNames);
        }

        protected virtual string GetTheSelectedTypeOfTableData(int t_selectedIndex)
        {
            return "TYPE = 'model'";
        }

        protected void Call_GenerateTheMenuBtn(string[] t_theMenuBtnNames)
        {
            _startAction_ThreeLevel = Event_ThreeLevelMenuStartDrag;
            _dragingAction_ThreeLevel = Event_ThreeLevelMenuDraging;
            _endDragAction_ThreeLevel = Event_ThreeLevelMenuEndDrag;

            // Every button gets the same 120 by 120 size and the same start point (10, -10),
            // together with its index.
            Vector2 t_btnSize = new Vector2(120, 120);
            Vector2 t_btnBegPos = new Vector2(10, -10);

            int t_btnIndex = 0;
            for (; t_btnIndex < t_theMenuBtnNames.Length; t_btnIndex++)
            {
                UIItem_ImageText temp_uiItem = _secondLevelTool._ToolBarControl.GetTheOneButtonTextItem(_secondLevelTool._ContentObj);
                temp_uiItem.ResetRectSize(t_btnSize);
                temp_uiItem.ResetTheTextAnchorPos(UIItem_ImageText.AnchorsType.LeftBottom);
                temp_uiItem.ResetText(t_theMenuBtnNames[t_btnIndex]);
                temp_uiItem.ResetBtnIndex(t_btnIndex, t_btnBegPos);
                temp_uiItem.ResetBindDragEvent(_startAction_ThreeLevel, _dragingAction_ThreeLevel, _endDragAction_ThreeLevel);
            }
            // Example: 3 buttons give (-3.5 * 120) - (2 * 30) - 10 = -490; with no buttons the
            // formula still gives -40.
            _AllBtnsSize = (-0.5f - t_btnIndex) * 120.0f - (t_btnIndex - 1) * 30 + t_btnBegPos.y;
        }

        /// <summary>
        /// Moves the gizmo only by the change since the last hit, with y zeroed. Example: last
        /// (2,0,3) and hit (5,0.1,4) add (3,0,1), and last becomes (5,0,4). A ray that hits nothing
        /// within 100 units leaves the gizmo and _lastModelPos unchanged.
        /// </summary>
        private void UpdateModelDragPos()
        {
            _currModelPos = Input.mousePosition;
            _ray = GameGizmos.Instance.MainCamera.ScreenPointToRay(_currModelPos);
            if (Physics.Raycast(_ray, out _rayHit, 100f, _hitLayer))
            {
                _currModelPos = _rayHit.point;
                _currModelPos -= _lastModelPos;
                _currModelPos.y = 0;
                _transformGizmos.Call_AddOffsetToTransformGizmos(_currModelPos);
                _lastModelPos += _currModelPos;
            }
        }

        protected virtual void CreateTheSelectedModel(string t_modelName)
        {
            _secondLevelTool._GameMainManager._ModelManager.Call_CreateTheModel(t_modelName);
        }

        protected virtual void Event_ThreeLevelMenuStartDrag(int t_btnIndex)
        {
            // Shifting 1 left by the layer index turns it into the layer mask the raycast takes.
            _hitLayer = 1 << LayerMask.NameToLayer("Floor");
            _secondLevelTool._ToolBarControl._UIManager._TopToolBarControl.Call_SetTheControlActive(true);

            for (int i = 0; i < _tableData.Length; i++)
            {
                // Reads row t_btnIndex, so the button order must stay the order of r_DataRows.
                _tableData[i] = r_DataRows[t_btnIndex][i].ToString();
            }

            CreateTheSelectedModel(_tableData[2]);
            // Resetting to zero makes the first update add the full hit point, flattened onto the
            // XZ plane, to the gizmo.
            _lastModelPos = Vector3.zero;
            UpdateModelDragPos();
            _transformGizmos.Call_StartTheOperate();
        }

        private void Event_ThreeLevelMenuDraging()
        {
            UpdateModelDragPos();
        }

        private void Event_ThreeLevelMenuEndDrag()
        {
            _transformGizmos.Call_OverTheOperate();
        }
    }
}
