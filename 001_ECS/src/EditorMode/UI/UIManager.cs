/*
 * Owns the top, left and right toolbars and runs the active ones in a fixed-size slot array, with
 * the top bar always in slot 0. A mode switch exits slots 1 and higher, refills them for the new
 * mode and enters them. Frame and fixed-step updates walk the active slots from last to first. The
 * count starts at 0, so no toolbar receives updates until the first mode switch.
 */
using EditorMode.Model.Environment;
using EditorMode.UI;
using UnityEngine;


namespace EditorMode.UI
{
    public class UIManager : UIBase<GameMainMgr>
    {
        public GameMainMgr _GameMainMgr;

        [Header("顶部工具栏")]
        public TopToolBarControl _TopToolBarControl;
        [Header("左侧工具栏")]
        public LeftToolsControl _LeftToolBarControl;
        [Header("右侧工具栏")]
        public RightToolBarControl _RightToolBarControl;
        [Header("绘制工具栏")]
        public GraphicTool _GraphicTool;

        #region  生命周期
        //需要执行的工具栏
        private BaseToolBarControl[] _uiBases_Update;
        private int _uiBases_Update_Num;
        public override void OnInitializedUI(GameMainMgr t)
        {
            _GameMainMgr = t;
            _TopToolBarControl.OnInitializedUI(this);
            _LeftToolBarControl.OnInitializedUI(this);
            _RightToolBarControl.OnInitializedUI(this);

            //执行工具容器
            _uiBases_Update = new BaseToolBarControl[4];
            // Four slots are allocated, but at most three are ever filled.
            _uiBases_Update_Num = 0;
            _uiBases_Update[0] = _TopToolBarControl;
        }

        public override void OnEnterUI()
        {
            // Entering only activates the top bar. Left and right bars are entered through
            // Call_SwitchMenuUpdateMode.
            _uiBases_Update[0].OnEnterUI();
        }

        public override void OnUpdateUI()
        {
            // Slots update from last to first, so the right bar, then the left, then the top. With
            // a count of 0 nothing updates.
            for (int i = _uiBases_Update_Num - 1; i > -1; i--)
            {
                _uiBases_Update[i].OnUpdateUI();
            }
        }
        public override void OnLateUpdateUI()
        {
        }

        public override void OnFixedUpdateUI()
        {
            for (int i = _uiBases_Update_Num - 1; i > -1; i--)
            {
                _uiBases_Update[i].OnFixedUpdateUI();
            }
        }

        public override void OnExitUI()
        {

        }
        #endregion

        #region 重置数据
        public void OnClearData()
        {
            _TopToolBarControl.OnClearData();
            _LeftToolBarControl.OnClearData();
            _RightToolBarControl.OnClearData();
            _GraphicTool.OnClearData();
        }
        #endregion

        #region TheUpdateWay
        public void Call_SwitchMenuUpdateMode(int t_type)
        {
            //先退出当前
            for (int i = 1; i < _uiBases_Update_Num; i++)
            {
                // Slot 0 is never exited, so the top bar keeps running through every mode change.
                _uiBases_Update[i].OnExitUI();
            }
            //加入运行的工具栏
            switch (t_type)
            {
                //首页
                case 0:
                    // Mode 0 leaves only the top bar running.
                    _uiBases_Update_Num = 1;
                    break;
                //绘制
                case 2:
                    // Modes 2 and 3 both run the top and left bars.
                    _uiBases_Update[1] = _LeftToolBarControl;
                    _uiBases_Update_Num = 2;
                    break;
                //绘制
                case 3:
                    _uiBases_Update[1] = _LeftToolBarControl;
                    _uiBases_Update_Num = 2;
                    break;
                default:
                    // Mode 1 and any other value run all three bars.
                    _uiBases_Update[1] = _LeftToolBarControl;
                    _uiBases_Update[2] = _RightToolBarControl;
                    _uiBases_Update_Num = 3;
                    break;
            }
            //通知运行的工具栏开启
            for (int i = 1; i < _uiBases_Update_Num; i++)
            {
                // Every bar in slots 1 and higher is entered again, even one that stays the same.
                // For example, switching from the default mode to 2 exits left and right, then
                // enters left again.
                _uiBases_Update[i].OnEnterUI();
            }
        }
        #endregion
    }
}
