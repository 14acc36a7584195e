/*
 * A picker panel for the goods on a shelf, a holder or a motion path. Each OnInit overload groups
 * the "物料基础类" model catalogue into sub-class menus, preselects the goods the object currently
 * names, and binds a three-value size editor to the object's goods size. The dropdown lists the
 * sub-class keys. Picking one rebuilds the scroll list in rows of three from that group, and
 * OnDropdownValueChanged(string) first finds which group holds a given model name. Size edits in
 * vector3Item become whole-number deltas that most overloads log through OperationHistoryMgr
 * before passing them to the caller's size callback, while model picks reach the caller through
 * mPalletScrollController.ChangeName. Every OnInit resets the dropdown listeners, the size
 * subscription and both callback lists, so the panel can be re-initialised for another object
 * without piling up handlers.
 */
using ECS;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// keyValuePairs maps a sub-class name, which is also the dropdown option text, to its models, and
/// both OnDropdownValueChanged overloads find groups by that text, so option texts and dictionary
/// keys must stay in step. mModelButtonData and keyValuePairs are rebuilt by each OnInit, and
/// _disposable holds the goods-size subscription made by the latest OnInit.
/// </summary>
public class ChosePalletTypeView : MonoBehaviour
{
    /// <summary>
    /// 可选模型按钮列表
    /// </summary>
    private List<MainInterfaceUI.ModelButtonData> mModelButtonData;


    /// <summary>
    /// 可选模型小类菜单栏
    /// </summary>
    [SerializeField]
    private TMP_Dropdown mDropdown;
    //按小类分组的可选模型按钮
    private Dictionary<string, List<MainInterfaceUI.ModelButtonData>> keyValuePairs;

    /// <summary>
    /// 可选模型按钮列表
    /// </summary>
    [SerializeField]
    private PalletScrollController mPalletScrollController;

    /// <summary>
    /// 承载台三维图形的具体数据
    /// </summary>
    [SerializeField]
    private Vector3Item vector3Item;
    //订阅模型大小的流
    private CompositeDisposable _disposable = new CompositeDisposable();

    /// <summary>
    /// 运动仿真模型
    /// </summary>
    /// <param name="model"></param>
    public void OnInit(MotionSimulationSystem.MotionPathInfo model, Action<string> changePalletName)
    {
        // The catalogue is re-read on every call, so the menus reflect whatever is stored under
        // "物料基础类" at that moment; only modelName and subClass of each entry are used for filtering
        // and grouping.
        mModelButtonData = MainInterfaceUI.AnalysisModeEX.modelButtonData["物料基础类"];
        // AddOptions appends, so without this clear the previous object's sub-classes would stay
        // in front of the new ones and option indexes would no longer match the groups built
        // below.
        mDropdown.ClearOptions();
        // CompositeDisposable.Clear disposes the previous object's size subscription but keeps the
        // container usable for the new one; without it the editor would keep mirroring the old
        // object.
        _disposable.Clear();
        // A group is created only when its first model arrives, so no group in the dictionary is
        // ever empty.
        keyValuePairs = new Dictionary<string, List<MainInterfaceUI.ModelButtonData>>();
        foreach (var modelButton in mModelButtonData)
        {
            // For a motion path only the two named AGV models are dropped; every sub-class, "件箱"
            // included, is listed.
            if (modelButton.modelName.Equals("潜伏式AGV货架") || modelButton.modelName.Equals("潜伏式AGV站台"))
                continue;
            // Grouping example: models A (sub-class X), B (Y), C (X) give X → [A, C] and Y → [B];
            // order inside a group follows the catalogue.
            if (keyValuePairs.ContainsKey(modelButton.subClass))
            {
                keyValuePairs[modelButton.subClass].Add(modelButton);
            }
            else
            {
                keyValuePairs.Add(modelButton.subClass, new List<MainInterfaceUI.ModelButtonData>() { modelButton });
            }
        }
        // The option texts are the group keys. At least one group must survive the filter, because
        // the index-0 path below reads options[0].
        mDropdown.AddOptions(new List<string>(keyValuePairs.Keys));


        //根据菜单选择，更换集合
        mDropdown.onValueChanged.RemoveAllListeners();
        // RemoveAllListeners just above drops the listener added by an earlier OnInit, so one pick
        // does not trigger one rebuild per past initialisation.
        mDropdown.onValueChanged.AddListener((index) =>
        {
            OnDropdownValueChanged(index);
        });
        // Null or "标准托盘" shows the first group without marking a model as chosen. Any other name
        // goes through the string overload, which marks that model and moves the dropdown to its
        // group.
        string name = model._GoodsName;
        if (name == null || name.Equals("标准托盘"))
        {
            OnDropdownValueChanged(0);
        }
        else
        {
            OnDropdownValueChanged(name);
        }

        //初始化三位vector3组
        Vector3Int size = model._GoodsSize.Value;
        vector3Item.SetIsGoodsSize(true);
        vector3Item.UpdateUI(size);
        // A UniRx ReactiveProperty pushes its current value on Subscribe, so the editor is filled
        // once more right away. After that every change to _GoodsSize redraws it, until
        // _disposable is cleared by the next OnInit.
        model._GoodsSize.Subscribe(_ =>
        {
            Vector3Int size = model._GoodsSize.Value;
            vector3Item.SetIsGoodsSize(true);
            vector3Item.UpdateUI(size);
        }).AddTo(_disposable);
        //将三维数据的输入换成只读模式
        vector3Item.OnValueChangeEvent = null;
        // Nulling the event first removes handlers set by an earlier OnInit. In this overload the
        // entered value is also passed back to the editor's own UpdateUI.
        vector3Item.OnValueChangeEvent += vector3Item.UpdateUI;
        // This overload receives no size callback and nothing here writes _GoodsSize; an edit is
        // only echoed and recorded.
        vector3Item.OnValueChangeEvent += (vector3) =>
        {
            Vector3Int newIntVector3 = GlobalMath.TransformVec3ToVec3Int(vector3);
            // The type part of the key is the literal "MotionSimulationSystem.MotionPathInfo",
            // whereas nameof in the other overloads yields just the simple type name.
            string[] keyValue = new string[] { "MotionSimulationSystem.MotionPathInfo", nameof(MotionSimulationSystem.MotionPathInfo._GoodsSize) };
            // History stores a change, not an absolute size. Stored (1000, 800, 150) and entered
            // (1200, 800, 150) record the string form of (200, 0, 0) followed by ",0". The
            // subtraction reads the stored size at event time, so it must run before anything
            // writes the new size.
            string valueString = GlobalMath.TransformVec3IntToString(newIntVector3 - model._GoodsSize.Value) + "," + 0;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, keyValue, valueString);
        };
        // ChangeName is reset and given only this caller's callback, so a model picked in the
        // scroll list is reported to the object of the latest OnInit.
        mPalletScrollController.ChangeName = null;
        mPalletScrollController.ChangeName += changePalletName;
    }

    /// <summary>
    /// 标准地堆式货架
    /// </summary>
    /// <param name="_shelvesComponent"></param>
    public void OnInit(GroundStacking_DefComponent _shelvesComponent, Action<string> changePalletName, Action<Vector3> changePalletSize)
    {
        mModelButtonData = MainInterfaceUI.AnalysisModeEX.modelButtonData["物料基础类"];
        mDropdown.ClearOptions();
        keyValuePairs = new Dictionary<string, List<MainInterfaceUI.ModelButtonData>>();
        foreach (var modelButton in mModelButtonData)
        {
            // Ground-stacking shelves list every sub-class except "件箱"; unlike the other
            // overloads, the two AGV models are not filtered out here.
            if (modelButton.subClass == "件箱") continue;
            if (keyValuePairs.ContainsKey(modelButton.subClass))
            {
                keyValuePairs[modelButton.subClass].Add(modelButton);
            }
            else
            {
                keyValuePairs.Add(modelButton.subClass, new List<MainInterfaceUI.ModelButtonData>() { modelButton });
            }
        }
        mDropdown.AddOptions(new List<string>(keyValuePairs.Keys));


        //根据菜单选择，更换集合
        mDropdown.onValueChanged.RemoveAllListeners();
        mDropdown.onValueChanged.AddListener((index) =>
        {
            OnDropdownValueChanged(index);
        });
        // Only the current goodsName value is read to pick the start selection; later changes to
        // it are not observed by this panel.
        string name = _shelvesComponent.goodsName.Value;
        if (name == null || name.Equals("标准托盘"))
        {
            OnDropdownValueChanged(0);
        }
        else
        {
            OnDropdownValueChanged(name);
        }

        _disposable.Clear();
        //初始化三位vector3组
        Vector3Int size = _shelvesComponent.goodsSize.Value;
        vector3Item.SetIsGoodsSize(true);
        vector3Item.UpdateUI(size);
        // Same pattern as above: an immediate fill on Subscribe, then a redraw on every goodsSize
        // change until the next OnInit.
        _shelvesComponent.goodsSize.Subscribe(x =>
        {
            Vector3Int size = _shelvesComponent.goodsSize.Value;
            vector3Item.SetIsGoodsSize(true);
            vector3Item.UpdateUI(size);
        }).AddTo(_disposable);
        //将三维数据的输入换成只读模式
        vector3Item.OnValueChangeEvent = null;
        // Multicast delegates run in the order added, so this history handler runs before
        // changePalletSize and measures the delta against the size still stored in the component.
        vector3Item.OnValueChangeEvent += (vector3) =>
        {
            Vector3Int newIntVector3 = GlobalMath.TransformVec3ToVec3Int(vector3);
            string[] keyValue = new string[] { nameof(GroundStacking_DefComponent), nameof(GroundStacking_DefComponent.goodsSize) };
            string valueString = GlobalMath.TransformVec3IntToString(newIntVector3 - _shelvesComponent.goodsSize.Value) + "," + 0;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, keyValue, valueString);
        };
        // This overload never writes goodsSize itself; a new size comes back into the editor only
        // through the subscription above.
        vector3Item.OnValueChangeEvent += changePalletSize;
        mPalletScrollController.ChangeName = null;
        mPalletScrollController.ChangeName += changePalletName;
    }

    public void OnInit(MultiRgvShelves_DefComponent _shelvesComponent, Action<string> changePalletName, Action<Vector3> changePalletSize)
    {
        mModelButtonData = MainInterfaceUI.AnalysisModeEX.modelButtonData["物料基础类"];
        mDropdown.ClearOptions();

        keyValuePairs = new Dictionary<string, List<MainInterfaceUI.ModelButtonData>>();
        foreach (var modelButton in mModelButtonData)
        {
            // The condition keeps only "件箱" models, minus the two AGV models, so at most one group
            // exists and the dropdown has at most one option.
            if (modelButton.subClass != "件箱" || modelButton.modelName.Equals("潜伏式AGV货架")
                || modelButton.modelName.Equals("潜伏式AGV站台"))
                continue;
            if (keyValuePairs.ContainsKey(modelButton.subClass))
            {
                keyValuePairs[modelButton.subClass].Add(modelButton);
            }
            else
            {
                keyValuePairs.Add(modelButton.subClass, new List<MainInterfaceUI.ModelButtonData>() { modelButton });
            }
        }
        mDropdown.AddOptions(new List<string>(keyValuePairs.Keys));


        //根据菜单选择，更换集合
        mDropdown.onValueChanged.RemoveAllListeners();
        mDropdown.onValueChanged.AddListener((index) =>
        {
            OnDropdownValueChanged(index);
        });
        string name = _shelvesComponent.goodsName.Value;
        if (name == null || name.Equals("标准托盘"))
        {
            OnDropdownValueChanged(0);
        }
        else
        {
            OnDropdownValueChanged(name);
        }

        _disposable.Clear();
        //初始化三位vector3组
        Vector3Int size = _shelvesComponent.goodsSize.Value;
        vector3Item.SetIsGoodsSize(true);
        vector3Item.UpdateUI(size);
        _shelvesComponent.goodsSize.Subscribe(x =>
        {
            Vector3Int size = _shelvesComponent.goodsSize.Value;
            vector3Item.SetIsGoodsSize(true);
            vector3Item.UpdateUI(size);
        }).AddTo(_disposable);
        //将三维数据的输入换成只读模式
        vector3Item.OnValueChangeEvent = null;
        vector3Item.OnValueChangeEvent += (vector3) =>
        {
            Vector3Int newIntVector3 = GlobalMath.TransformVec3ToVec3Int(vector3);
            string[] keyValue = new string[] { nameof(MultiRgvShelves_DefComponent), nameof(MultiRgvShelves_DefComponent.goodsSize) };
            string valueString = GlobalMath.TransformVec3IntToString(newIntVector3 - _shelvesComponent.goodsSize.Value) + "," + 0;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, keyValue, valueString);
            // Only this overload writes the edited size into the component, and it does so after
            // the delta is taken. The write fires the goodsSize subscription, which redraws the
            // editor with the whole-number values.
            _shelvesComponent.goodsSize.Value = newIntVector3;
        };
        vector3Item.OnValueChangeEvent += changePalletSize;
        mPalletScrollController.ChangeName = null;
        mPalletScrollController.ChangeName += changePalletName;
    }

    public void OnInit(CommonShelves_DefComponent _shelvesComponent, Action<string> changePalletName, Action<Vector3> changePalletSize)
    {
        mModelButtonData = MainInterfaceUI.AnalysisModeEX.modelButtonData["物料基础类"];
        mDropdown.ClearOptions();
        // The owner's ModelTableID picks the filter below: for "67" or "69" only "件箱" models are
        // listed, for any other id "件箱" is excluded. The two AGV models are dropped in both cases.
        var id = _shelvesComponent.Owner.ModelTableID;
        keyValuePairs = new Dictionary<string, List<MainInterfaceUI.ModelButtonData>>();
        foreach (var modelButton in mModelButtonData)
        {
            if (modelButton.modelName.Equals("潜伏式AGV货架") || modelButton.modelName.Equals("潜伏式AGV站台"))
                continue;
            if (id == "67" || id == "69")
            {
                if (modelButton.subClass != "件箱") continue;
                if (keyValuePairs.ContainsKey(modelButton.subClass))
                    keyValuePairs[modelButton.subClass].Add(modelButton);
                else
                    keyValuePairs.Add(modelButton.subClass, new List<MainInterfaceUI.ModelButtonData>() { modelButton });
            }
            else
            {
                if (modelButton.subClass == "件箱") continue;
                if (keyValuePairs.ContainsKey(modelButton.subClass))
                    keyValuePairs[modelButton.subClass].Add(modelButton);
                else
                    keyValuePairs.Add(modelButton.subClass, new List<MainInterfaceUI.ModelButtonData>() { modelButton });
            }
        }

        mDropdown.AddOptions(new List<string>(keyValuePairs.Keys));

        //根据菜单选择，更换集合
        mDropdown.onValueChanged.RemoveAllListeners();
        mDropdown.onValueChanged.AddListener((index) =>
        {
            OnDropdownValueChanged(index);
        });
        // Only this overload changes the dropdown's active state, hiding it when a single
        // sub-class leaves nothing to choose; the other overloads leave the active state as they
        // find it.
        mDropdown.gameObject.SetActive(mDropdown.options.Count != 1);
        string name = _shelvesComponent.goodsName.Value;
        if (name == null || name.Equals("标准托盘"))
        {
            OnDropdownValueChanged(0);
        }
        else
        {
            OnDropdownValueChanged(name);
        }

        _disposable.Clear();
        //初始化三位vector3组
        Vector3Int size = _shelvesComponent.goodsSize.Value;
        vector3Item.SetIsGoodsSize(true);
        vector3Item.UpdateUI(size);
        _shelvesComponent.goodsSize.Subscribe(x =>
        {
            Vector3Int size = _shelvesComponent.goodsSize.Value;
            vector3Item.SetIsGoodsSize(true);
            vector3Item.UpdateUI(size);
        }).AddTo(_disposable);
        //将三维数据的输入换成只读模式
        vector3Item.OnValueChangeEvent = null;
        vector3Item.OnValueChangeEvent += (vector3) =>
        {
            Vector3Int newIntVector3 = GlobalMath.TransformVec3ToVec3Int(vector3);
            string[] keyValue = new string[] { nameof(CommonShelves_DefComponent), nameof(CommonShelves_DefComponent.goodsSize) };
            string valueString = GlobalMath.TransformVec3IntToString(newIntVector3 - _shelvesComponent.goodsSize.Value) + "," + 0;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, keyValue, valueString);
        };

        // As elsewhere, changePalletSize runs after the history handler, so the logged delta is
        // against the stored, not the new, size.
        vector3Item.OnValueChangeEvent += changePalletSize;
        mPalletScrollController.ChangeName = null;
        mPalletScrollController.ChangeName += changePalletName;
    }

    public void OnInit(Shelves_DefComponent _shelvesComponent, Action<string> changePalletName, Action<Vector3> changePalletSize)
    {
        mModelButtonData = MainInterfaceUI.AnalysisModeEX.modelButtonData["物料基础类"];
        var id = _shelvesComponent.Owner.ModelTableID;
        mDropdown.ClearOptions();
        keyValuePairs = new Dictionary<string, List<MainInterfaceUI.ModelButtonData>>();
        foreach (var modelButton in mModelButtonData)
        {
            if (modelButton.modelName.Equals("潜伏式AGV货架") || modelButton.modelName.Equals("潜伏式AGV站台"))
                continue;
            // Here only id "67" switches to "件箱"-only; every other id, "69" included, excludes
            // "件箱".
            if (id == "67")
            {
                if (modelButton.subClass != "件箱") continue;
                if (keyValuePairs.ContainsKey(modelButton.subClass))
                    keyValuePairs[modelButton.subClass].Add(modelButton);
                else
                    keyValuePairs.Add(modelButton.subClass, new List<MainInterfaceUI.ModelButtonData>() { modelButton });
            }
            else
            {
                if (modelButton.subClass == "件箱" || modelButton.modelName.Equals("潜伏式AGV货架") ||
                    modelButton.modelName.Equals("潜伏式AGV站台"))
                    continue;
                if (keyValuePairs.ContainsKey(modelButton.subClass))
                    keyValuePairs[modelButton.subClass].Add(modelButton);
                else
                    keyValuePairs.Add(modelButton.subClass, new List<MainInterfaceUI.ModelButtonData>() { modelButton });
            }
        }

        mDropdown.AddOptions(new List<string>(keyValuePairs.Keys));


        //根据菜单选择，更换集合
        mDropdown.onValueChanged.RemoveAllListeners();
        mDropdown.onValueChanged.AddListener((index) =>
        {
            OnDropdownValueChanged(index);
        });
        string name = _shelvesComponent.goodsName.Value;
        if (name == null || name.Equals("标准托盘"))
        {
            OnDropdownValueChanged(0);
        }
        else
        {
            OnDropdownValueChanged(name);
        }


        _disposable.Clear();
        //初始化三位vector3组
        Vector3Int size = _shelvesComponent.goodsSize.Value;
        vector3Item.SetIsGoodsSize(true);
        vector3Item.UpdateUI(size);
        _shelvesComponent.goodsSize.Subscribe(x =>
        {
            Vector3Int size = _shelvesComponent.goodsSize.Value;
            vector3Item.SetIsGoodsSize(true);
            vector3Item.UpdateUI(size);
        }).AddTo(_disposable);
        //将三维数据的输入换成只读模式
        vector3Item.OnValueChangeEvent = null;
        vector3Item.OnValueChangeEvent += (vector3) =>
        {
            Vector3Int newIntVector3 = GlobalMath.TransformVec3ToVec3Int(vector3);
            string[] keyValue = new string[] { nameof(Shelves_DefComponent), nameof(Shelves_DefComponent.goodsSize) };
            string valueString = GlobalMath.TransformVec3IntToString(newIntVector3 - _shelvesComponent.goodsSize.Value) + "," + 0;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, keyValue, valueString);
        };

        vector3Item.OnValueChangeEvent += changePalletSize;
        mPalletScrollController.ChangeName = null;
        mPalletScrollController.ChangeName += changePalletName;
    }
    public void OnInit(VariableRgvShelves_DefComponent _shelvesComponent, Action<string> changePalletName, Action<Vector3> changePalletSize)
    {
        mModelButtonData = MainInterfaceUI.AnalysisModeEX.modelButtonData["物料基础类"];
        mDropdown.ClearOptions();

        keyValuePairs = new Dictionary<string, List<MainInterfaceUI.ModelButtonData>>();
        foreach (var modelButton in mModelButtonData)
        {
            // Variable RGV shelves use the plain filter: no "件箱" sub-class and neither AGV model.
            if (modelButton.subClass == "件箱" || modelButton.modelName.Equals("潜伏式AGV货架")
                || modelButton.modelName.Equals("潜伏式AGV站台"))
                continue;
            if (keyValuePairs.ContainsKey(modelButton.subClass))
            {
                keyValuePairs[modelButton.subClass].Add(modelButton);
            }
            else
            {
                keyValuePairs.Add(modelButton.subClass, new List<MainInterfaceUI.ModelButtonData>() { modelButton });
            }
        }
        mDropdown.AddOptions(new List<string>(keyValuePairs.Keys));


        //根据菜单选择，更换集合
        mDropdown.onValueChanged.RemoveAllListeners();
        mDropdown.onValueChanged.AddListener((index) =>
        {
            OnDropdownValueChanged(index);
        });
        string name = _shelvesComponent.goodsName.Value;
        if (name == null || name.Equals("标准托盘"))
        {
            OnDropdownValueChanged(0);
        }
        else
        {
            OnDropdownValueChanged(name);
        }
        _disposable.Clear();
        //初始化三位vector3组
        Vector3Int size = _shelvesComponent.goodsSize.Value;
        vector3Item.SetIsGoodsSize(true);
        vector3Item.UpdateUI(size);
        _shelvesComponent.goodsSize.Subscribe(x =>
        {
            Vector3Int size = _shelvesComponent.goodsSize.Value;
            vector3Item.SetIsGoodsSize(true);
            vector3Item.UpdateUI(size);
        }).AddTo(_disposable);
        //将三维数据的输入换成只读模式
        vector3Item.OnValueChangeEvent = null;
        vector3Item.OnValueChangeEvent += (vector3) =>
        {
            Vector3Int newIntVector3 = GlobalMath.TransformVec3ToVec3Int(vector3);
            string[] keyValue = new string[] { nameof(VariableRgvShelves_DefComponent), nameof(VariableRgvShelves_DefComponent.goodsSize) };
            string valueString = GlobalMath.TransformVec3IntToString(newIntVector3 - _shelvesComponent.goodsSize.Value) + "," + 0;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, keyValue, valueString);
        };

        vector3Item.OnValueChangeEvent += changePalletSize;
        mPalletScrollController.ChangeName = null;
        mPalletScrollController.ChangeName += changePalletName;
    }

    public void OnInit(RgvShelves_DefComponent _shelvesComponent, Action<string> changePalletName, Action<Vector3> changePalletSize)
    {
        mModelButtonData = MainInterfaceUI.AnalysisModeEX.modelButtonData["物料基础类"];
        mDropdown.ClearOptions();

        keyValuePairs = new Dictionary<string, List<MainInterfaceUI.ModelButtonData>>();
        foreach (var modelButton in mModelButtonData)
        {
            // Same filter as the variable RGV overload.
            if (modelButton.subClass == "件箱" || modelButton.modelName.Equals("潜伏式AGV货架")
                || modelButton.modelName.Equals("潜伏式AGV站台"))
                continue;
            if (keyValuePairs.ContainsKey(modelButton.subClass))
            {
                keyValuePairs[modelButton.subClass].Add(modelButton);
            }
            else
            {
                keyValuePairs.Add(modelButton.subClass, new List<MainInterfaceUI.ModelButtonData>() { modelButton });
            }
        }
        mDropdown.AddOptions(new List<string>(keyValuePairs.Keys));


        //根据菜单选择，更换集合
        mDropdown.onValueChanged.RemoveAllListeners();
        mDropdown.onValueChanged.AddListener((index) =>
        {
            OnDropdownValueChanged(index);
        });
        string name = _shelvesComponent.goodsName.Value;
        if (name == null || name.Equals("标准托盘"))
        {
            OnDropdownValueChanged(0);
        }
        else
        {
            OnDropdownValueChanged(name);
        }
        _disposable.Clear();
        //初始化三位vector3组
        Vector3Int size = _shelvesComponent.goodsSize.Value;
        vector3Item.SetIsGoodsSize(true);
        vector3Item.UpdateUI(size);
        _shelvesComponent.goodsSize.Subscribe(x =>
        {
            Vector3Int size = _shelvesComponent.goodsSize.Value;
            vector3Item.SetIsGoodsSize(true);
            vector3Item.UpdateUI(size);
        }).AddTo(_disposable);
        //将三维数据的输入换成只读模式
        vector3Item.OnValueChangeEvent = null;
        // No history handler is registered here, so size edits only reach changePalletSize.
        vector3Item.OnValueChangeEvent += changePalletSize;
        mPalletScrollController.ChangeName = null;
        mPalletScrollController.ChangeName += changePalletName;
    }
    /// <summary>
    /// Name and size arrive as separate reactive properties. The editor follows the goodsSize
    /// argument, while the logged delta below is taken against
    /// groundShelves_DefComponent.goodsSize.
    /// </summary>
    public void OnInit(ReactiveProperty<string> sgoodsName, GroundShelves_DefComponent groundShelves_DefComponent, ReactiveProperty<Vector3Int> goodsSize, Action<string> changePalletName, Action<Vector3> changePalletSize)
    {
        mModelButtonData = MainInterfaceUI.AnalysisModeEX.modelButtonData["物料基础类"];
        mDropdown.ClearOptions();

        keyValuePairs = new Dictionary<string, List<MainInterfaceUI.ModelButtonData>>();
        foreach (var modelButton in mModelButtonData)
        {
            if (modelButton.subClass == "件箱" || modelButton.modelName.Equals("潜伏式AGV货架")
                || modelButton.modelName.Equals("潜伏式AGV站台"))
                continue;
            if (keyValuePairs.ContainsKey(modelButton.subClass))
            {
                keyValuePairs[modelButton.subClass].Add(modelButton);
            }
            else
            {
                keyValuePairs.Add(modelButton.subClass, new List<MainInterfaceUI.ModelButtonData>() { modelButton });
            }
        }
        mDropdown.AddOptions(new List<string>(keyValuePairs.Keys));


        //根据菜单选择，更换集合
        mDropdown.onValueChanged.RemoveAllListeners();
        mDropdown.onValueChanged.AddListener((index) =>
        {
            OnDropdownValueChanged(index);
        });
        string name = sgoodsName.Value;
        if (name == null || name.Equals("标准托盘"))
        {
            OnDropdownValueChanged(0);
        }
        else
        {
            OnDropdownValueChanged(name);
        }
        _disposable.Clear();
        //初始化三位vector3组
        Vector3Int size = goodsSize.Value;
        vector3Item.SetIsGoodsSize(true);
        vector3Item.UpdateUI(size);
        // The subscription is on the goodsSize argument, not on the component's own property.
        goodsSize.Subscribe(x =>
        {
            Vector3Int size = goodsSize.Value;
            vector3Item.SetIsGoodsSize(true);
            vector3Item.UpdateUI(size);
        }).AddTo(_disposable);
        //将三维数据的输入换成只读模式
        vector3Item.OnValueChangeEvent = null;
        vector3Item.OnValueChangeEvent += (vector3) =>
        {
            Vector3Int newIntVector3 = GlobalMath.TransformVec3ToVec3Int(vector3);
            string[] keyValue = new string[] { nameof(GroundShelves_DefComponent), nameof(GroundShelves_DefComponent.goodsSize) };
            string valueString = GlobalMath.TransformVec3IntToString(newIntVector3 - groundShelves_DefComponent.goodsSize.Value) + "," + 0;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, keyValue, valueString);
        };
        vector3Item.OnValueChangeEvent += changePalletSize;
        mPalletScrollController.ChangeName = null;
        mPalletScrollController.ChangeName += changePalletName;
    }
    /// <summary>
    /// 切换物料类型特定名称
    /// </summary>
    /// <param name="Name"></param>
    private void OnDropdownValueChanged(string Name)
    {
        // i is declared outside the loop so that, once a group holding Name is found, it still
        // holds that group's option index.
        int i = 0;
        MainInterfaceUI.ModelButtonData modelData = null;
        // Groups are searched in dropdown order and the first match wins, so a name listed under
        // two sub-classes resolves to the earlier option. Name must exist in one of the listed
        // groups, because modelData is used without a check below.
        for (; i < mDropdown.options.Count; i++)
        {
            string typeName = mDropdown.options[i].text;
            modelData = keyValuePairs[typeName].Find(y => y.modelName == Name);
            if (modelData != null)
                break;
        }
        // The model is marked as chosen before its group's list is built.
        mPalletScrollController.ChosenItem = modelData.modelName;
        // This moves the visible dropdown to the found group; assigning value also notifies
        // onValueChanged listeners when the index actually changes.
        mDropdown.value = i;
        // The explicit call builds the list even when the index did not change and no notification
        // fired.
        OnDropdownValueChanged(i);
    }

    /// <summary>
    /// 切换了物料大类
    /// </summary>
    /// <param name="index"></param>
    private void OnDropdownValueChanged(int index)
    {
        // The index is turned back into a sub-class through its option text, so index must lie
        // within the options and the text must be a key of keyValuePairs.
        string typeName = mDropdown.options[index].text;
        var modelButtonDatas = keyValuePairs[typeName];
        List<PalletCellData> scrollerDatas = new List<PalletCellData>();
        foreach (var modelButton in modelButtonDatas)
        {
            // Each model becomes one cell that carries only its name.
            scrollerDatas.Add(new PalletCellData() { palletName = modelButton.modelName });
        }

        // 用于存储分组后的数据
        List<List<PalletCellData>> _scheduleModels = new List<List<PalletCellData>>();

        // 开始分组（每组3个元素）
        for (int i = 0; i < scrollerDatas.Count; i += 3)
        {
            // 获取当前组的数据
            List<PalletCellData> group = scrollerDatas.Skip(i).Take(3).ToList();

            // 添加到分组列表
            _scheduleModels.Add(group);
        }
        // Rows of three: 7 models give i = 0, 3, 6 and rows of 3, 3 and 1 cells; Skip/Take leaves
        // the last row short instead of padding it. The controller receives the whole row list at
        // once.
        mPalletScrollController.SetData(_scheduleModels);
    }

    /// <summary>
    /// 返回当前选择的物料大类
    /// </summary>
    /// <returns></returns>
    public string GetChoseModelType()
    {
        // Reads the option text at the dropdown's current value, so it needs a non-empty option
        // list, which ClearUI empties.
        return mDropdown.options[mDropdown.value].text;
    }

    /// <summary>
    /// 当前选择特定模型类型
    /// </summary>
    /// <returns></returns>
    public string GetChoseModelName()
    {
        // OnInit sets this only on the by-name path; after a null or "标准托盘" start it is whatever
        // the scroll controller itself holds.
        return mPalletScrollController.ChosenItem;
    }

    /// <summary>
    /// Locks or unlocks all three inputs together; the shown values and registered callbacks stay
    /// as they are.
    /// </summary>
    public void SetIntractable(bool isEnable)
    {
        vector3Item.SetIntractable(isEnable);
        mDropdown.interactable = isEnable;
        mPalletScrollController.SetIntractable(isEnable);
    }

    /// <summary>
    /// Only the three widgets are emptied. _disposable, keyValuePairs and the callbacks stay, so
    /// goods-size changes keep redrawing vector3Item until the next OnInit clears the subscription.
    /// </summary>
    public void ClearUI()
    {
        vector3Item.ClearUI();
        mDropdown.ClearOptions();
        mPalletScrollController.ClearUI();
    }

    public Vector3 GetChoseModelSize()
    {
        // Returns the editor's vector as floats; the handlers above turn such values into whole
        // numbers with GlobalMath.TransformVec3ToVec3Int before comparing.
        return vector3Item.GetVector3();
    }
}
