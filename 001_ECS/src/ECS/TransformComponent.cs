/*
 * Holds an entity's position, rotation, scale and size as UniRx reactive values, with position and
 * size in hundredths of a unit. Subscriptions made once in OnInitialize push every change to the
 * model transform or the DeformationSystem. OnEnable caches the scaled size and position, hooks
 * pointer click, enter and exit handlers on the owner, and clones the model's materials so each
 * entity can be recoloured on its own. CanInteractions switches those clones between the saved
 * default colours and gray, and OnDisable restores colours and unhooks handlers before the pooled
 * component is reused.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using UnityEngine;
using UniRx;
using UnityEngine.EventSystems;

namespace ECS
{
    /// <summary>
    /// 变换组件
    /// </summary>
    public class TransformComponent : BaseComponent
    {
        #region MVVM
        /// <summary>
        /// Size and Position are integers in hundredths, so the default of one means 0.01 units
        /// once scaled.
        /// </summary>
        public ReactiveProperty<Vector3Int> Size = new ReactiveProperty<Vector3Int>(Vector3Int.one);//默认立方体尺寸为1立方米

        public ReactiveProperty<Vector3Int> Position = new ReactiveProperty<Vector3Int>(Vector3Int.one);

        /// <summary>
        /// Whole-degree angles are written to eulerAngles directly, without scaling.
        /// </summary>
        public ReactiveProperty<Vector3Int> EulerAngles = new ReactiveProperty<Vector3Int>(Vector3Int.zero);

        public ReactiveProperty<Vector3> Scale = new ReactiveProperty<Vector3>(Vector3.one);//模型的默认大小
        #endregion

        /// <summary>
        /// 使用移动指示器的标记
        /// </summary>
        public byte IsHadTheMoveDir;

        //模型拥有的可用于交互的界面组件名
        public List<string> UIInteractionComponents = new List<string>(3);

        /// <summary>
        /// Per-entity material copies gathered from the model and its children. selfDefaultColors
        /// holds their _AlbedoColor at the same indexes, so the two lists must stay aligned.
        /// </summary>
        public List<Material> SelfMaterials = new List<Material>(12);
        public List<Color> selfDefaultColors = new List<Color>(12);

        /// <summary>
        /// Last size passed to ResetTheModelsDefaultSize(Vector3Int); the parameterless overload
        /// pushes it back into Size.
        /// </summary>
        private Vector3Int defaultSize;

        private bool canInteractions;
        /// <summary>
        /// Setting this, even to the same value, recolours all SelfMaterials: true puts back each
        /// saved default colour, and false paints them gray.
        /// </summary>
        public bool CanInteractions
        {
            get
            {
                return canInteractions;
            }
            set
            {
                canInteractions = value;
                InteractionsSystem t_interactSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
                if (t_interactSystem != null)
                {
                    if (canInteractions == true)
                    {
                        t_interactSystem.SetColorOfModelmaterials(SelfMaterials, selfDefaultColors);
                    }
                    else
                    {
                        t_interactSystem.SetColorOfModelmaterials(SelfMaterials, Color.gray);
                    }
                }
            }
        }

        #region 模型生成缓存数据
        //客户端的模拟类只需要过滤浮点精度的数字即可，
        private Vector3 _modelSize;
        /// <summary>
        /// _modelSize and _modelPos hold the hundredths values scaled to units, which
        /// GetTheModelsSize and GetTheModelsPos return.
        /// </summary>
        private Vector3 _modelPos;
        #endregion

        #region ECS的组件方法 
        public override void OnInitialize(Entity entity)
        {
            base.OnInitialize(entity);

            // A ReactiveProperty sends its current value on Subscribe, so Owner.ModelTrans must
            // already be set when OnInitialize runs. Later writes to Position.Value update the
            // cache and move the model; for example, (150, 0, -25) becomes (1.5, 0, -0.25).
            Position.Subscribe(value =>
            {
                _modelPos.x = value.x * .01f;
                _modelPos.y = value.y * .01f;
                _modelPos.z = value.z * .01f;
                Owner.ModelTrans.position = _modelPos;
            });

            EulerAngles.Subscribe(value =>
            {
                Owner.ModelTrans.eulerAngles = value;
            });

            Scale.Subscribe(value =>
            {
                // The table ID is parsed as an integer to fetch FBX model data. If no data is
                // found the scale is left as it is; otherwise the set value is multiplied by the
                // model's base scale.
                int t_modelId = 1000;
                int.TryParse(Owner.ModelTableID, out t_modelId);
                var modelData = FBXModelSystem.GetData(t_modelId);
                if (modelData == null)
                {
                    return;
                }

                Owner.ModelTrans.localScale = value * modelData.scale;
            });

            Size.Subscribe(value =>
            {
                // Only entities held by the DeformationSystem forward size changes; for all others
                // the new size is only cached.
                var t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>();

                _modelSize.x = value.x * .01f;
                _modelSize.y = value.y * .01f;
                _modelSize.z = value.z * .01f;
                //如果当前实体在变形系统内，直接改数据会导致删除实体时因为数据被改变导致变形系统内数据异常
                //这里运用变形系统容器到尺寸修改后的方法
                //普通的实体不需要管理变形功能

                if (t_deformation.IsContainsTheEntity(Owner.ID))
                {
                    t_deformation.Call_SetTheSizeOfEntity(Owner.ID, _modelSize);
                }

            });


        }

        /// <summary>
        /// 该组件的生命周期接口
        /// </summary>
        public override void OnEnable(Entity t_entity)
        {
            //这里的尺寸和pos初始化都是百分之一的量值
            base.OnEnable(t_entity);

            // These lines only refresh the caches from the current reactive values. No
            // subscription fires here, so the model transform does not move.
            _modelSize.x = Size.Value.x * .01f;
            _modelSize.y = Size.Value.y * .01f;
            _modelSize.z = Size.Value.z * .01f;

            _modelPos.x = Position.Value.x * .01f;
            _modelPos.y = Position.Value.y * .01f;
            _modelPos.z = Position.Value.z * .01f;

            // Registers the pointer handlers, clones the materials and sets CanInteractions to
            // true, which also resets colours to their defaults.
            OnInitializedInteractionC();
        }

        /// <summary>
        /// 该组件的生命周期接口
        /// </summary>
        public override void OnDisable()
        {
            base.OnDisable();

            // Colours are restored while SelfMaterials still holds the materials; clearing the
            // lists first would leave the model gray with nothing to restore.
            if (CanInteractions == false)
            {
                CanInteractions = true;
            }
            selfDefaultColors.Clear();
            SelfMaterials.Clear();
            UIInteractionComponents.Clear();
            // The handlers are unhooked so that a reused component is no longer called for this
            // owner's pointer events.
            Owner.RemoveTheSignalAction(EventTriggerType.PointerClick, Event_MouseClick);
            Owner.RemoveTheSignalAction(EventTriggerType.PointerEnter, Event_MouseEnter);
            Owner.RemoveTheSignalAction(EventTriggerType.PointerExit, Event_MouseExit);

        }
        #endregion



        #region 接口方法
        public Vector3 GetTheModelsPos()
        {
            return _modelPos;
        }

        /// <summary>
        /// 设置模型的参数不需要改，等同于移动动画求得的decimal值，该数据来源于服务器，必须是这样等数
        /// </summary>
        public void SetTheModelsPos(Vector3 t_pos)
        {
            Vector3Int t_vecInt = Vector3Int.one;
            // Converts units to hundredths with rounding, so (1.234, 0, 2.5) becomes (123, 0,
            // 250); the Position subscription then moves the model.
            t_vecInt.x = Mathf.RoundToInt(t_pos.x * 100f);
            t_vecInt.y = Mathf.RoundToInt(t_pos.y * 100f);
            t_vecInt.z = Mathf.RoundToInt(t_pos.z * 100f);

            Position.Value = t_vecInt;
        }

        public void SetTheModelsPos(Vector3 t_pos, int multiplier)
        {
            Vector3Int t_vecInt = Vector3Int.one;
            // The multiplier replaces the fixed 100, but the Position subscription still scales by
            // 0.01. For example, multiplier 10 turns x = 1.5 into 15, which gives a model x of
            // 0.15.
            t_vecInt.x = Mathf.RoundToInt(t_pos.x * multiplier);
            t_vecInt.y = Mathf.RoundToInt(t_pos.y * multiplier);
            t_vecInt.z = Mathf.RoundToInt(t_pos.z * multiplier);

            Position.Value = t_vecInt;
        }

        /// <summary>
        /// 重置该实体尺寸，并且用该数据初始化默认尺寸，运算数据的属性都是百分之一大小的精度的数量
        /// </summary>
        /// <param name="t_vec3Int"></param>
        public void ResetTheModelsDefaultSize(Vector3Int t_vec3Int)
        {
            defaultSize = t_vec3Int;
            // Setting Size triggers the Size subscription, which updates _modelSize and, for
            // deformable entities, the DeformationSystem.
            ResetTheModelsDefaultSize();
        }

        public Vector3 GetTheModelsSize()
        {
            return _modelSize;
        }

        /// <summary>
        /// 设置模型的参数不需要改，服务器的数据必须是整数
        /// </summary>
        public void SetTheModelSize(Vector3 t_size)
        {
            Vector3Int t_vecInt = Vector3Int.one;
            // Uses the same rounding as SetTheModelsPos, so 0.5 units becomes 50 hundredths.
            t_vecInt.x = Mathf.RoundToInt(t_size.x * 100f);
            t_vecInt.y = Mathf.RoundToInt(t_size.y * 100f);
            t_vecInt.z = Mathf.RoundToInt(t_size.z * 100f);

            Size.Value = t_vecInt;
        }

        public void ResetTheModelsDefaultSize()
        {
            Size.Value = defaultSize;
        }

        #endregion

        #region 仅支持本地的地图编辑器组件
        /// <summary>
        /// 初始化交互方法的Mono
        /// </summary>
        private void OnInitializedInteractionC()
        {
            Owner.RegisterSignalAction(EventTriggerType.PointerClick, Event_MouseClick);
            Owner.RegisterSignalAction(EventTriggerType.PointerEnter, Event_MouseEnter);
            Owner.RegisterSignalAction(EventTriggerType.PointerExit, Event_MouseExit);
            InitializedMeshRendererAndMatsColor();
            CanInteractions = true;
        }

        public void InitializedMeshRendererAndMatsColor()
        {
            if (SelfMaterials == null)
            {
                SelfMaterials = new List<Material>(12);
            }

            MeshRenderer t_meshRen = Owner.ModelTrans.GetComponent<MeshRenderer>();
            if (t_meshRen != null)
            {
                // sharedMaterials returns a copy of the array, so edits take effect only when the
                // array is assigned back below.
                Material[] t_materials = t_meshRen.sharedMaterials;
                for (int i = 0; i < t_materials.Length; i++)
                {
                    int t_findIndex = 0;
                    // Unity adds suffixes such as " (Instance)" to material names. Cutting at the
                    // first '(' lets copies of one material match, so "Wood (Instance)" becomes
                    // "Wood".
                    string t_matName = t_materials[i].name.Split('(')[0].Trim();
                    if (IsContainsThisMat(t_matName, ref t_findIndex, SelfMaterials))
                    {
                        t_materials[i] = SelfMaterials[t_findIndex];
                    }
                    else
                    {
                        // The new Material copy is recoloured instead of the shared asset, and
                        // later slots or children with the same base name reuse this copy.
                        Material t_mat = new Material(t_meshRen.sharedMaterials[i]);
                        t_mat.name = t_matName;
                        t_materials[i] = t_mat;
                        SelfMaterials.Add(t_mat);
                    }
                }

                t_meshRen.sharedMaterials = t_materials;
            }

            // Child renderers are scanned after the root, and their materials are added to the
            // same list.
            GetComponentsInChildren(Owner.ModelTrans, ref SelfMaterials);

            if (selfDefaultColors == null)
            {
                selfDefaultColors = new List<Color>(12);
            }
            else
            {
                // Default colours are rebuilt for the whole list, not only for the new materials.
                selfDefaultColors.Clear();
            }

            GetTheDefaultColorOfMeshs();
        }

        /// <summary>
        /// 主要是基础模型外挂的子模型扩增，需要将新的材质添加到缓存列表里边，供后续程序操作
        /// </summary>
        public void Call_AddTheNewChildObj(Transform t_childObj)
        {
            // Handles materials the same way as InitializedMeshRendererAndMatsColor, but starts at
            // the added child. Its materials join SelfMaterials, and all default colours are
            // re-read from the materials' current colours.
            MeshRenderer t_meshRen = t_childObj.GetComponent<MeshRenderer>();
            if (t_meshRen != null)
            {
                Material[] t_materials = t_meshRen.sharedMaterials;
                for (int i = 0; i < t_materials.Length; i++)
                {
                    int t_findIndex = 0;
                    string t_matName = t_materials[i].name.Split('(')[0].Trim();
                    if (IsContainsThisMat(t_matName, ref t_findIndex, SelfMaterials))
                    {
                        t_materials[i] = SelfMaterials[t_findIndex];
                    }
                    else
                    {
                        Material t_mat = new Material(t_meshRen.sharedMaterials[i]);
                        t_mat.name = t_matName;
                        t_materials[i] = t_mat;
                        SelfMaterials.Add(t_mat);
                    }
                }

                t_meshRen.sharedMaterials = t_materials;
            }

            GetComponentsInChildren(t_childObj, ref SelfMaterials);

            if (selfDefaultColors == null)
            {
                selfDefaultColors = new List<Color>(12);
            }
            else
            {
                selfDefaultColors.Clear();
            }

            GetTheDefaultColorOfMeshs();
        }

        private bool IsContainsThisMat(string t_matName, ref int t_index, List<Material> t_mats)
        {
            // Linear search by exact name; the first match wins, and its index goes out through
            // t_index.
            for (int z = 0; z < t_mats.Count; z++)
            {
                if (t_mats[z].name == t_matName)
                {
                    t_index = z;
                    return true;
                }
            }

            return false;
        }

        private void GetComponentsInChildren(Transform t_rootObj, ref List<Material> t_listMats)
        {
            MeshRenderer t_meshRen = null;
            // Depth-first walk over every descendant. A child with a MeshRenderer has its
            // materials swapped for per-entity copies before recursion, and a child without one is
            // still descended into.
            for (int i = 0; i < t_rootObj.childCount; i++)
            {
                t_meshRen = t_rootObj.GetChild(i).GetComponent<MeshRenderer>();
                if (t_meshRen != null)
                {
                    Material[] t_materials = t_meshRen.sharedMaterials;
                    for (int z = 0; z < t_materials.Length; z++)
                    {
                        int t_findIndex = 0;
                        string t_matName = t_materials[z].name.Split('(')[0].Trim();
                        if (IsContainsThisMat(t_matName, ref t_findIndex, t_listMats))
                        {
                            t_materials[z] = t_listMats[t_findIndex];
                        }
                        else
                        {
                            Material t_mat = new Material(t_meshRen.sharedMaterials[z]);
                            t_mat.name = t_matName;
                            t_materials[z] = t_mat;
                            t_listMats.Add(t_mat);
                        }
                    }

                    t_meshRen.sharedMaterials = t_materials;
                    GetComponentsInChildren(t_meshRen.transform, ref t_listMats);
                }
                else
                {
                    GetComponentsInChildren(t_rootObj.GetChild(i), ref t_listMats);
                }
            }
        }

        /// <summary>
        /// 获取该模型的默认色彩节点
        /// </summary>
        public void GetTheDefaultColorOfMeshs()
        {
            selfDefaultColors.Clear();
            // Colours are added in the same order as SelfMaterials, so colour i belongs to
            // material i.
            for (int i = 0; i < SelfMaterials.Count; i++)
            {
                Color t_color = SelfMaterials[i].GetColor("_AlbedoColor");
                selfDefaultColors.Add(SelfMaterials[i].GetColor("_AlbedoColor"));
            }
        }

        /// <summary>
        /// 点击事件
        /// </summary>
        public void Event_MouseClick()
        {
            // Clicks are ignored while the component is non-interactive.
            if (CanInteractions)
            {
                StatesManager.Instance.Call_OnClickTheEntity(this);
            }
        }
        public void Event_MouseEnter()
        {
            // Enter and exit events are passed on only when the InteractionsSystem is registered
            // and the component is interactive.
            var t_interactSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
            if (t_interactSystem != null)
            {
                if (CanInteractions)
                {
                    t_interactSystem.OnEvent_MouseEnter(this);
                }
            }
        }

        public void SetColorOfModelmaterials(List<Material> targetMat, Color targetColor)
        {
            // Sets the same _AlbedoColor on every listed material; an empty list does nothing.
            for (int i = 0; i < targetMat.Count; i++)
            {
                targetMat[i].SetColor("_AlbedoColor", targetColor);
            }
        }

        public void Event_MouseExit()
        {
            var t_interactSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
            if (t_interactSystem != null)
            {
                if (CanInteractions)
                {
                    t_interactSystem.OnEvent_MouseExit(this);
                }
            }
        }

        #endregion
    }
}
