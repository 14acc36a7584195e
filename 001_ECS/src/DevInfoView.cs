/*
 * Shows the property view that matches a selected device entity. Awake finds a general view and a
 * set of typed views by name under this transform, registers each in mPropertyContainer,
 * initialises them and hides all but the general one. OpenPropertyView looks up the entity's model
 * row and turns its propertyType into one of those types. It then takes that view from the
 * container, fills it from the entity and shows it. curPropertyView is the state the public
 * methods share, so clearing and the toggle handler act on whichever view was chosen last.
 */
using UnityEngine.UI;
using UnityEngine;
using SyvoZo;
using UI.DataViews;

/// <summary>
/// Must sit above the property views in the hierarchy, because Awake finds them beneath its own
/// transform and by GameObject name.
/// </summary>
public class DevInfoView : MonoBehaviour
{
    /// <summary>
    /// Toggle for the properties panel. OpenPropertyView switches it on before swapping views, and
    /// OnOpenPropertyTogValueChange treats its on/off state as a show/hide request for the current
    /// view.
    /// </summary>
    [SerializeField]
    private Toggle propertyToggle;

    /// <summary>
    /// The view on screen, or about to be. It starts as the Inspector reference or the child named
    /// PropertyView, and OpenPropertyView replaces it. ClearPropertyView and the toggle handler act
    /// on whatever it holds at that moment.
    /// </summary>
    [SerializeField]
    private PropertyView curPropertyView;

    /// <summary>
    /// 属性的容器
    /// </summary>
    [SerializeField] private SyvoZo.IOCContainer mPropertyContainer = new SyvoZo.IOCContainer();

    /// <summary>
    /// 加载动画预制体
    /// </summary>
    [SerializeField] private GameObject loadPrefab;

    /// <summary>
    /// Builds the set of views once. Child lookups go by GameObject name, so the strings here must
    /// match the scene hierarchy exactly, including the non-ASCII ones. Apart from the AGV rest
    /// view and the MELVATO view, no lookup result is checked before it is used.
    /// </summary>
    private void Awake()
    {
        //一般设备的属性视图
        if (curPropertyView is null)
            curPropertyView = transform.FindComponent_BFS<PropertyView>("PropertyView");
        // The general view is registered first and is used as the default in OpenPropertyView.
        // Unlike the typed views it is not hidden here, so it is the one the panel starts with. Like
        // them it is initialised while shown: a hidden view finds none of its type, name and ID rows.
        mPropertyContainer.Register(curPropertyView);
        curPropertyView.OnInitUI();
        //立体库货架的属性视图
        var stackerShelfView = transform.FindComponent_BFS<PropertyView_StackerShelf>("PropertyView-StackerShelf");
        // Registering the instance under its type is what lets Get<PropertyView_StackerShelf> in
        // OpenPropertyView return this same object later. The views below follow the same
        // register, initialise, hide sequence.
        mPropertyContainer.Register(stackerShelfView);
        stackerShelfView.OnInitUI();
        stackerShelfView.gameObject.Hide();
        //提升机的属性视图
        var hoistView = transform.FindComponent_BFS<PropertyView_Hoist>("PropertyView-Hoist");
        mPropertyContainer.Register(hoistView);
        hoistView.OnInitUI();
        hoistView.gameObject.Hide();
        //堆垛机的属性视图
        var stackerView = transform.FindComponent_BFS<PropertyView_Stacker>("PropertyView_Stacker");
        mPropertyContainer.Register(stackerView);
        stackerView.OnInitUI();
        stackerView.gameObject.Hide();
        //穿梭车的属性视图
        var shuttleView = transform.FindComponent_BFS<PropertyView_CSC>("PropertyView-CSC");
        mPropertyContainer.Register(shuttleView);
        shuttleView.OnInitUI();
        shuttleView.gameObject.Hide();
        //Agv车的属性视图
        var agvView = transform.FindComponent_BFS<PropertyView_Agv>("PropertyView_AGV");
        mPropertyContainer.Register(agvView);
        agvView.OnInitUI();
        agvView.gameObject.Hide();

        var agvWorkAreaView = transform.FindComponent_BFS<PropertyView_AgvWorkArea>("PropertyView_Agv工作区");
        mPropertyContainer.Register(agvWorkAreaView);
        agvWorkAreaView.OnInitUI();
        agvWorkAreaView.gameObject.Hide();

        // Two child names are tried for the AGV rest view. If the first lookup yields nothing, the
        // second name is searched, and the same component type is registered either way.
        var agvRestView = transform.FindComponent_BFS<PropertyView_AgvXX>("PropertyView-AGV休息");
        if (!agvRestView)
            agvRestView = transform.FindComponent_BFS<PropertyView_AgvXX>("PropertyView_AgvXX");
        mPropertyContainer.Register(agvRestView);
        agvRestView.OnInitUI();
        agvRestView.gameObject.Hide();
        //地堆货架
        var groundShelfView = transform.FindComponent_BFS<PropertyView_GroundShelf>("PropertyView_GroundShelf");
        mPropertyContainer.Register(groundShelfView);
        groundShelfView.OnInitUI();
        groundShelfView.gameObject.Hide();
        //平库货架
        var storefrontShelfView = transform.FindComponent_BFS<PropertyView_StorefrontShelf>("PropertyView-平库货架");
        mPropertyContainer.Register(storefrontShelfView);
        storefrontShelfView.OnInitUI();
        storefrontShelfView.gameObject.Hide();
        //缠膜
        var wrappingView = transform.FindComponent_BFS<PropertyView_CM>("PropertyView_缠膜");
        mPropertyContainer.Register(wrappingView);
        wrappingView.OnInitUI();
        wrappingView.gameObject.Hide();
        //旋转
        var rotationView = transform.FindComponent_BFS<PropertyView_XZ>("PropertyView-旋转");
        mPropertyContainer.Register(rotationView);
        rotationView.OnInitUI();
        rotationView.gameObject.Hide();
        //环穿
        var ringShuttleView = transform.FindComponent_BFS<PropertyView_HCRGV>("PropertyView_环穿");
        mPropertyContainer.Register(ringShuttleView);
        ringShuttleView.OnInitUI();
        ringShuttleView.gameObject.Hide();
        //码分
        var palletSplitterView = transform.FindComponent_BFS<PropertyView_MF>("PropertyView_码分");
        mPropertyContainer.Register(palletSplitterView);
        palletSplitterView.OnInitUI();
        palletSplitterView.gameObject.Hide();
        //自定义-FBX
        var fbxView = transform.FindComponent_BFS<PropertyView_Fbx>("PropertyView_FBXMODEL");
        mPropertyContainer.Register(fbxView);
        fbxView.OnInitUI();
        fbxView.gameObject.Hide();
        //临时添加的
        var tempView = transform.FindComponent_BFS<PropertView_Temp>("PropertyView_temp");
        mPropertyContainer.Register(tempView);
        tempView.OnInitUI();
        tempView.gameObject.Hide();
        //机械臂
        var robotArmView = transform.FindComponent_BFS<PropertyView_Jxb>("PropertyView_jxb");
        mPropertyContainer.Register(robotArmView);
        robotArmView.OnInitUI();
        robotArmView.gameObject.Hide();
        //落地机
        var floorMachineView = transform.FindComponent_BFS<PropertView_LDJ>("PropertyView_落地机");
        mPropertyContainer.Register(floorMachineView);
        floorMachineView.OnInitUI();
        floorMachineView.gameObject.Hide();

        var turnRollerView = transform.FindComponent_BFS<PropertView_TurnRoller>("PropertyView-转弯辊道机");
        mPropertyContainer.Register(turnRollerView);
        turnRollerView.OnInitUI();
        turnRollerView.gameObject.Hide();

        var fourWayShuttleView = transform.FindComponent_BFS<PropertyView_FourWayShuttle>("PropertyView-四向车库");
        mPropertyContainer.Register(fourWayShuttleView);
        fourWayShuttleView.OnInitUI();
        fourWayShuttleView.gameObject.Hide();

        var parentChildShuttleView = transform.FindComponent_BFS<PropertyView_ParentChildShuttle>("PropertyView-子母车库");
        mPropertyContainer.Register(parentChildShuttleView);
        parentChildShuttleView.OnInitUI();
        parentChildShuttleView.gameObject.Hide();

        var multilayerGarageView = transform.FindComponent_BFS<PropertyView_MultilayerGarage>("PropertyView-多穿车库");
        mPropertyContainer.Register(multilayerGarageView);
        multilayerGarageView.OnInitUI();
        multilayerGarageView.gameObject.Hide();

        var screwElevatorView = transform.FindComponent_BFS<PropertView_ScrewElevator>("PropertyView_ScrewElevator");
        mPropertyContainer.Register(screwElevatorView);
        screwElevatorView.OnInitUI();
        screwElevatorView.gameObject.Hide();

        //隔板货架
        var partitionShelfView = transform.FindComponent_BFS<PropertyView_calnovo>("PropertyView-calnovo");
        mPropertyContainer.Register(partitionShelfView);
        partitionShelfView.OnInitUI();
        partitionShelfView.gameObject.Hide();
        //CTU
        var ctuView = transform.FindComponent_BFS<PropertyView_CTU>("PropertyView-CTU");
        mPropertyContainer.Register(ctuView);
        ctuView.OnInitUI();
        ctuView.gameObject.Hide();

        //去除了速度选项
        var noSpeedView = transform.FindComponent_BFS<PropertyView_NoSpeed>("PropertyView_NoSpeed");
        mPropertyContainer.Register(noSpeedView);
        noSpeedView.OnInitUI();
        noSpeedView.gameObject.Hide();
        //不能修改宽度
        var noWidthView = transform.FindComponent_BFS<PropertyView_NoWidth>("PropertyView_不能修改宽度");
        mPropertyContainer.Register(noWidthView);
        noWidthView.OnInitUI();
        noWidthView.gameObject.Hide();
        //宽度改厚度
        var widthToThicknessView = transform.FindComponent_BFS<PropertyView_KGH>("PropertyView_宽度改厚度");
        mPropertyContainer.Register(widthToThicknessView);
        widthToThicknessView.OnInitUI();
        widthToThicknessView.gameObject.Hide();

        var noHeightView = transform.FindComponent_BFS<PropertyView_NoHight>("PropertyView_NoHight");
        mPropertyContainer.Register(noHeightView);
        noHeightView.OnInitUI();
        noHeightView.gameObject.Hide();
        //高度改厚度
        var heightToThicknessView = GetComponentInChildren<PropertyView_MELVATO>(true);
        // Registered only when present. OpenPropertyView pairs the 高度改厚度 case with a ?? fallback
        // to the general view.
        if (heightToThicknessView)
        {
            mPropertyContainer.Register(heightToThicknessView);
            heightToThicknessView.OnInitUI();
            heightToThicknessView.gameObject.Hide();
        }
    }

    /// <summary>
    /// Example: an entity whose model row has a propertyType that casts to DevPropertyEnum.堆垛机 gets
    /// the PropertyView_Stacker registered in Awake. A value not named in any case gets the general
    /// PropertyView.
    /// </summary>
    public void OpenPropertyView(ECS.Entity entity)
    {
        // Setting isOn raises the toggle's onValueChanged event when the value changes. This
        // happens before the old view is hidden below, so anything a listener shows at this point
        // is hidden again right after.
        if (!propertyToggle.isOn)
        {
            propertyToggle.isOn = true;
        }

        // The model row, looked up by entity.ModelTableID, decides which view is used. row is used
        // without a check, so the ID has to resolve to a row.
        var row = MainInterfaceUI.AnalysisModeEX.GetModelButtonDataById(entity.ModelTableID);

        // The previous view must be hidden before curPropertyView is reassigned. After the
        // reassignment nothing here refers to it any more, and it would stay on screen under the
        // new one.
        curPropertyView.Hide();

        // Each case fetches the single instance registered in Awake for that type. Repeated opens
        // therefore refill and reshow the same view objects rather than creating new ones.
        switch ((DevPropertyEnum)row.propertyType)
        {
            case DevPropertyEnum.穿梭车:
                curPropertyView = mPropertyContainer.Get<PropertyView_CSC>();
                break;
            case DevPropertyEnum.提升机:
                curPropertyView = mPropertyContainer.Get<PropertyView_Hoist>();
                break;
            case DevPropertyEnum.堆垛机:
                curPropertyView = mPropertyContainer.Get<PropertyView_Stacker>();
                break;
            case DevPropertyEnum.堆垛机立库货架:
                curPropertyView = mPropertyContainer.Get<PropertyView_StackerShelf>();
                break;
            case DevPropertyEnum.Agv:
                curPropertyView = mPropertyContainer.Get<PropertyView_Agv>();
                break;
            case DevPropertyEnum.Agv工作区:
                curPropertyView = mPropertyContainer.Get<PropertyView_AgvWorkArea>();
                break;
            case DevPropertyEnum.AGV休息区:
                curPropertyView = mPropertyContainer.Get<PropertyView_AgvXX>();
                break;
            case DevPropertyEnum.地堆货架:
                curPropertyView = mPropertyContainer.Get<PropertyView_GroundShelf>();
                break;
            case DevPropertyEnum.平库货架:
                curPropertyView = mPropertyContainer.Get<PropertyView_StorefrontShelf>();
                break;
            case DevPropertyEnum.缠磨机:
                curPropertyView = mPropertyContainer.Get<PropertyView_CM>();
                break;
            case DevPropertyEnum.旋转输送机:
                curPropertyView = mPropertyContainer.Get<PropertyView_XZ>();
                break;
            case DevPropertyEnum.托盘码分机:
                curPropertyView = mPropertyContainer.Get<PropertyView_MF>();
                break;
            case DevPropertyEnum.环形穿梭车:
                curPropertyView = mPropertyContainer.Get<PropertyView_HCRGV>();
                break;
            case DevPropertyEnum.速度改为提升速度:
                curPropertyView = mPropertyContainer.Get<PropertView_Temp>();
                break;
            case DevPropertyEnum.机械臂:
                curPropertyView = mPropertyContainer.Get<PropertyView_Jxb>();
                break;
            case DevPropertyEnum.自定义导入模型:
                curPropertyView = mPropertyContainer.Get<PropertyView_Fbx>();
                break;
            case DevPropertyEnum.落地机:
                curPropertyView = mPropertyContainer.Get<PropertView_LDJ>();
                break;
            case DevPropertyEnum.转弯辊道:
                curPropertyView = mPropertyContainer.Get<PropertView_TurnRoller>();
                break;
            case DevPropertyEnum.四向穿梭车库:
                curPropertyView = mPropertyContainer.Get<PropertyView_FourWayShuttle>();
                break;
            case DevPropertyEnum.子母车库:
                curPropertyView = mPropertyContainer.Get<PropertyView_ParentChildShuttle>();
                break;
            case DevPropertyEnum.多穿库:
                curPropertyView = mPropertyContainer.Get<PropertyView_MultilayerGarage>();
                break;
            case DevPropertyEnum.螺旋提升机:
                curPropertyView = mPropertyContainer.Get<PropertView_ScrewElevator>();
                break;
            case DevPropertyEnum.隔板货架:
                curPropertyView = mPropertyContainer.Get<PropertyView_calnovo>();
                break;
            case DevPropertyEnum.CTU:
                curPropertyView = mPropertyContainer.Get<PropertyView_CTU>();
                break;
            //去掉速度的
            case DevPropertyEnum.去除速度选项:
                curPropertyView = mPropertyContainer.Get<PropertyView_NoSpeed>();
                break;
            //货架类,宽度不可改变
            case DevPropertyEnum.不能修改宽度:
                curPropertyView = mPropertyContainer.Get<PropertyView_NoWidth>();
                break;
            //货架类，宽度改厚度
            case DevPropertyEnum.宽度改厚度:
                curPropertyView = mPropertyContainer.Get<PropertyView_KGH>();
                break;

            case DevPropertyEnum.高度改厚度:
                // A MELVATO view exists only if Awake found one in the children. Otherwise the
                // general view takes this case.
                curPropertyView = mPropertyContainer.Get<PropertyView_MELVATO>() ?? mPropertyContainer.Get<PropertyView>();
                break;
            case DevPropertyEnum.没有高度:
                curPropertyView = mPropertyContainer.Get<PropertyView_NoHight>();
                break;
            default:
                curPropertyView = mPropertyContainer.Get<PropertyView>();
                break;
        }

        // Every view is initialised in Awake; this check makes sure whichever view is picked gets
        // OnInitUI once before UpdateUI fills it.
        if (!curPropertyView.isInit)
            curPropertyView.OnInitUI();
        // Data is filled in before Show, so the panel appears already holding this entity's
        // values.
        curPropertyView.UpdateUI(entity);
        curPropertyView.Show();
    }
    
    /// <summary>
    /// Clears the view chosen by the last OpenPropertyView call. If none has been opened yet, it
    /// clears the initial general view.
    /// </summary>
    public void ClearPropertyView()
    {
        curPropertyView.ClearUI();
    }
    
    /// <summary>
    /// Only shows or hides. It never switches views, so turning the panel back on brings back the
    /// last chosen view with whatever it last displayed.
    /// </summary>
    public void OnOpenPropertyTogValueChange(bool isOn)
    {
        if (!isOn)
            curPropertyView.Hide();
        else
            curPropertyView.Show();
    }
}
