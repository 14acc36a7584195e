/*
 * Stores components by type name. Each name has a ComponentArray of per-entity instances and a
 * table that creates them, and each entity's Signature bits track which kinds it has. Initialized
 * must run first. AddComponent registers an unknown name on demand, has its table create the
 * component, then sets the bit for the name's ComponentType. Sixteen _DefComponent names share one
 * DeformationComponent value and so one bit, which is why RemoveComponent clears it only after
 * reflecting over the arrays for remaining ones. Generic lookups use typeof(T).Name as the key, so
 * it must equal the registered string.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace ECS
{
    /// <summary>
    /// 组件管理器
    /// </summary>
    public class ComponentManager
    {
        /// <summary>
        /// Filled only by RegisterComponentArray; EntityDestroyed and HasOtherComponentOfType
        /// iterate over every entry.
        /// </summary>
        private Dictionary<string, IComponentArray> componentArrays;  //string->组件注册名称，如：TransformComponent

        /// <summary>
        /// Holds the table built on the array stored under the same key; the two dictionaries are
        /// always filled together, because CreateInstanceOfComponent&lt;T&gt; reaches the table
        /// through the name.
        /// </summary>
        private Dictionary<string, IBaseTable> componentTables; //组件元数据表集合(键-->组建名称，如：TransformComponent)


        //==========================
        //一：初始化方法
        //==========================


        public void Initialized()
        {
            // Must run before any other member, since both dictionaries are null until then;
            // calling it again drops every registration and stored component.
            componentArrays = new Dictionary<string, IComponentArray>();

            componentTables = new Dictionary<string, IBaseTable>();
        }

        /// <summary>
        /// 注册组件，如果重复注册就报错(用于外部注册，内部调用别的形式，不然可能会导致调用键的冗余)
        /// </summary>
        /// <param name="t_componentName">组件类型名称</param>
        public void RegisterComponent(string t_componentName)
        {
            // A duplicate only logs and returns, so Dictionary.Add in RegisterComponentArray never
            // meets an existing key and never throws ArgumentException.
            if (componentArrays.ContainsKey(t_componentName))
            {
                SepLog.Log(LogCategory.Normal, "当前已存在指定组件类型");
                return;
            }
            //将制定类型组件添加到 宫组件制定集合
            RegisterComponentArray(t_componentName);
        }

        /// <summary>
        /// 判断是否存在指定的组件类型 需提前注册
        /// </summary>
        private bool IsContainsTheComponentType(string t_componentName)
        {
            // True only once RegisterComponentArray has added the name, which happens only for the
            // names in its switch.
            return componentArrays.ContainsKey(t_componentName);
        }

        //==========================
        //二：增删改查方法
        //==========================
        /// <summary>
        /// 根据泛型获取指定的组件类型（如果未找到则返回null）
        /// </summary>
        /// <param name="t_componentName">组件名称(Key)</param>
        /// <returns></returns>
        public ComponentArray<T> GetComponentArray<T>(string t_componentName) where T : BaseComponent
        {
            // The indexer throws KeyNotFoundException for an unregistered name, and the as cast
            // yields null if the stored array's element type is not T, so the name must be
            // registered with the matching type.
            return componentArrays[t_componentName] as ComponentArray<T>;
        }

        /// <summary>
        /// 根据泛型获取指定的组件类型的枚举别名
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public ComponentType GetComponentType<T>()
        {
            // Answers only for registered types; an unregistered T logs and returns
            // ComponentType.None, even when its name has a case in
            // GetComponentTypeByComponentName.
            string componentName = typeof(T).Name;
            if (componentArrays.ContainsKey(componentName))
            {
                return GetComponentTypeByComponentName(componentName);
            }
            else
            {
                SepLog.Log(LogCategory.Normal, "当前组件不存在");
                return ComponentType.None;
            }
        }

        /// <summary>
        /// 实体添加指定的组建，调用对应组件的添加单个
        /// </summary>
        /// <param name="t_componentName">组件注册名称（Key），如：TransformComponent</param>
        /// <param name="entity">传入实体</param>
        /// <param name="modelObj">组建对应的实体依附游戏对象</param>
        public void AddComponent(string t_componentName, Entity entity, Transform modelObj)
        {
            // A registered name goes straight to creation. The else branch registers first and
            // then checks again, because RegisterComponentArray adds nothing for a name it has no
            // case for.
            if (IsContainsTheComponentType(t_componentName))
            {
                CreateInstanceOfComponent(t_componentName, entity, modelObj);
                // The ComponentType value is used as the bit position in the signature;
                // Size_DefComponent and Shelves_DefComponent both map to DeformationComponent and
                // so both set the same bit.
                int enumOrder = (int)GetComponentTypeByComponentName(t_componentName);
                // The result of ModifyBit is assigned back to the entity's Signature, which
                // IsContainsTheEntity<T> later reads through GetIntegerSomeBit.
                entity.Signature = GlobalMath.ModifyBit(entity.Signature, enumOrder, 1);
                return;
            }
            else
            {
                RegisterComponent(t_componentName); //暂时想到的只有这种写法，不然IsContainsTheComponentType方法会多变量验证
                // For a name with no case in RegisterComponentArray, this check fails and the call
                // ends at the log below, with nothing created and the signature untouched.
                if (IsContainsTheComponentType(t_componentName))
                {
                    CreateInstanceOfComponent(t_componentName, entity, modelObj);
                    int enumOrder = (int)GetComponentTypeByComponentName(t_componentName);
                    entity.Signature = GlobalMath.ModifyBit(entity.Signature, enumOrder, 1);
                    return;
                }
                else
                    SepLog.Log(LogCategory.Normal, "当前实例不存在该组件数组");
            }
        }

        /// <summary>
        /// 根据泛型，对应实体移除对应的组件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void RemoveComponent<T>(Entity entity) where T : BaseComponent
        {
            // The simple type name selects the array, so an unregistered T leaves both the
            // entity's components and its signature unchanged.
            string t_componentName = typeof(T).Name;

            if (IsContainsTheComponentType(t_componentName))
            {
                // Drops this entity's component from T's array; the signature is updated only
                // afterwards, depending on what remains.
                GetComponentArray<T>(t_componentName).RemoveData(entity);

                ComponentType componentType = GetComponentTypeByComponentName(t_componentName);
                int enumOrder = (int)componentType;
                // The shared deformation bit is only cleared once no other component of the same
                // kind is still stored for this entity.
                if (!HasOtherComponentOfType(t_componentName, componentType, entity))
                    entity.Signature = GlobalMath.ModifyBit(entity.Signature, enumOrder, 0);
            }
        }

        /// <summary>
        /// 判断实体是否还持有同一枚举类型下的其他组件
        /// </summary>
        private bool HasOtherComponentOfType(string t_componentName, ComponentType componentType, Entity entity)
        {
            // Walks every registered array, skipping the one being removed and any whose name maps
            // to a different ComponentType.
            foreach (var pair in componentArrays)
            {
                // For example, if an entity holds Size_DefComponent and Shelves_DefComponent,
                // removing Shelves_DefComponent finds Size_DefComponent under the same
                // DeformationComponent value, so the result is true and the shared bit stays 1.
                if (pair.Key == t_componentName || GetComponentTypeByComponentName(pair.Key) != componentType)
                    continue;
                // The dictionary only exposes IComponentArray, so the generic IsContainsTheEntity
                // is looked up by name on the concrete runtime type; an array type without that
                // method is skipped.
                var method = pair.Value.GetType().GetMethod("IsContainsTheEntity");
                if (method != null && (bool)method.Invoke(pair.Value, new object[] { entity }))
                    return true;
            }
            // For Transform, Adsorption, Animator and Appearance no other name maps to the same
            // value, so the loop finds nothing and the bit is cleared.
            return false;
        }

        /// <summary>
        /// 判断实体是否包含指定的组件
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool IsContainsTheEntity<T>(Entity entity) where T : BaseComponent
        {
            // Both checks are needed. A DeformationComponent bit can be set by a different
            // definition component, so the array lookup confirms that T itself is stored for this
            // entity.
            string componentName = typeof(T).Name;
            int enumOrder = (int)GetComponentTypeByComponentName(componentName);
            if (GlobalMath.GetIntegerSomeBit(entity.Signature, enumOrder) == 1)
            {
                // Checking registration before GetComponentArray avoids the KeyNotFoundException
                // its indexer throws for a name never registered.
                if (IsContainsTheComponentType(componentName))
                {
                    if (GetComponentArray<T>(componentName).IsContainsTheEntity(entity))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 根据泛型获取实体的指定组件,并返回
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <returns></returns>
        public T GetComponent<T>(Entity entity) where T : BaseComponent
        {
            // Unlike IsContainsTheEntity<T>, this checks neither the signature nor registration,
            // so it should only be called for a registered T; an unregistered name throws
            // KeyNotFoundException from the indexer.
            string t_componentName = typeof(T).Name;
            return GetComponentArray<T>(t_componentName).GetData(entity);
        }

        /// <summary>
        /// 移除实体，并且移除组件管理器中的实体组件数据
        /// </summary>
        /// <param name="entity"></param>
        public void EntityDestroyed(Entity entity)
        {
            // Every registered array is told about the destroyed entity, whatever components it
            // held; the entity's Signature is not changed here.
            foreach (var componentArr in componentArrays.Values)
            {
                componentArr.EntityDestroyed(entity);
            }
        }

        #region 内部方法

        /// <summary>
        ///  根据组件名称来获取组件类型
        /// </summary>
        /// <param name="t_ComponentName"></param>
        /// <returns></returns>
        private ComponentType GetComponentTypeByComponentName(string t_ComponentName)
        {
            // Maps a type name to the enum value that serves as its signature bit. Matching is
            // exact and case-sensitive; any other name yields ComponentType.None.
            switch (t_ComponentName)
            {
                case "TransformComponent":
                    {
                        return ComponentType.Transform;
                    }
                case "AdsorptionComponent":
                    {
                        return ComponentType.Adsorption;
                    }
                case "AnimatorComponent":
                    {
                        return ComponentType.AnimatorComponent;
                    }
                //用于统计当前存在的物体定义组件
                case "Shelves_DefComponent":
                case "CommonShelves_DefComponent":
                case "LinearRGV_DefComponent":
                case "CircularRGV_DefComponent":
                case "Size_DefComponent":
                case "ForkStacker_DefComponent":
                case "GroundStacking_DefComponent":
                case "GroundShelves_DefComponent":
                case "Type_DefComponent":
                case "WrappingMachine_DefComponent":
                case "CurveTrack_DefComponent":
                case "RgvShelves_DefComponent":
                case "SpiralElevator_DefComponent":
                case "MultiRgvShelves_DefComponent":
                case "VariableRgvShelves_DefComponent":
                case "SimpleGroundStacking_DefComponent":
                    {
                        // Sixteen names fall through to this one value and so share one bit; this
                        // is why RemoveComponent<T> and IsContainsTheEntity<T> also consult the
                        // arrays.
                        return ComponentType.DeformationComponent;
                    }
                case "AppearanceComponent":
                    {
                        return ComponentType.AppearanceComponent;
                    }
                // Every name RegisterComponentArray accepts has a case above, so a registered
                // component always gets a real enum value and None comes only from unknown names.
                default:
                    {
                        return ComponentType.None;
                    }

            }
        }


        /// <summary>
        /// 注册组件数组（内部使用，外部如果有额外的组件类型需要写这个方法，并将初始化组件的方法，添加到对应泛型创建方法内也注册进去）
        /// </summary>
        private void RegisterComponentArray(string t_componentName)
        {
            // Capacity starts at GlobalData.MaxEntity, and several cases shrink this local copy by
            // integer division before the array is created.
            int size = (int)GlobalData.MaxEntity;
            switch (t_componentName)
            {
                case "TransformComponent":
                    {
                        // Each case builds the array, builds a table on that same array, and
                        // stores both under the same name; CreateInstanceOfComponent<T> later
                        // finds the table by that name.
                        ComponentArray<TransformComponent> TransformComponentArray = new ComponentArray<TransformComponent>(size);
                        componentArrays.Add(t_componentName, TransformComponentArray);

                        // Transform, Adsorption, Animator and Appearance have their own table
                        // classes and keep the full capacity.
                        TransformTable transformTable = new TransformTable();
                        transformTable.OnInitialized(TransformComponentArray);
                        componentTables.Add(t_componentName, transformTable);
                        break;
                    }
                case "AdsorptionComponent":
                    {
                        ComponentArray<AdsorptionComponent> AdsorptionComponentArray = new ComponentArray<AdsorptionComponent>(size);
                        componentArrays.Add(t_componentName, AdsorptionComponentArray);

                        AdsorptionTable adsorptionTable = new AdsorptionTable();
                        adsorptionTable.OnInitialized(AdsorptionComponentArray);
                        componentTables.Add(t_componentName, adsorptionTable);
                        break;
                    }
                case "AnimatorComponent":
                    {
                        ComponentArray<AnimatorComponent> AnimatorComponentArray = new ComponentArray<AnimatorComponent>(size);
                        componentArrays.Add(t_componentName, AnimatorComponentArray);

                        AnimatorTable animatorTable = new AnimatorTable();
                        animatorTable.OnInitialized(AnimatorComponentArray);
                        componentTables.Add(t_componentName, animatorTable);
                        break;
                    }
                case "Shelves_DefComponent":
                    {
                        // Definitions in this group get a twentieth of the capacity. A MaxEntity
                        // of 2000 gives 100 slots, and because integer division truncates, 2010
                        // also gives 100.
                        size /= 20;
                        ComponentArray<Shelves_DefComponent> Shelves_DefComponentArray = new ComponentArray<Shelves_DefComponent>(size);
                        componentArrays.Add(t_componentName, Shelves_DefComponentArray);

                        // Definition components use the generic BaseTable<T> rather than a table
                        // class of their own.
                        BaseTable<Shelves_DefComponent> shelvesTable = new BaseTable<Shelves_DefComponent>();
                        shelvesTable.OnInitialized(Shelves_DefComponentArray);
                        componentTables.Add(t_componentName, shelvesTable);
                        break;
                    }
                case "GroundShelves_DefComponent":
                    {
                        // Same twentieth-capacity pattern as Shelves_DefComponent.
                        size /= 20;
                        ComponentArray<GroundShelves_DefComponent> GroundShelves_DefComponentArray = new ComponentArray<GroundShelves_DefComponent>(size);
                        componentArrays.Add(t_componentName, GroundShelves_DefComponentArray);

                        BaseTable<GroundShelves_DefComponent> groundShelvesTable = new BaseTable<GroundShelves_DefComponent>();
                        groundShelvesTable.OnInitialized(GroundShelves_DefComponentArray);
                        componentTables.Add(t_componentName, groundShelvesTable);
                        break;
                    }
                case "GroundStacking_DefComponent":
                    {
                        size /= 20;
                        ComponentArray<GroundStacking_DefComponent> GroundStacking_DefComponentArray = new ComponentArray<GroundStacking_DefComponent>(size);
                        componentArrays.Add(t_componentName, GroundStacking_DefComponentArray);

                        BaseTable<GroundStacking_DefComponent> groundStackingTable = new BaseTable<GroundStacking_DefComponent>();
                        groundStackingTable.OnInitialized(GroundStacking_DefComponentArray);
                        componentTables.Add(t_componentName, groundStackingTable);
                        break;
                    }
                case "LinearRGV_DefComponent":
                    {
                        // Also a twentieth; with a MaxEntity of 400 this leaves 20 slots.
                        size /= 20;
                        ComponentArray<LinearRGV_DefComponent> LinearRGV_DefComponentArray = new ComponentArray<LinearRGV_DefComponent>(size);
                        componentArrays.Add(t_componentName, LinearRGV_DefComponentArray);

                        BaseTable<LinearRGV_DefComponent> linearRgvTable = new BaseTable<LinearRGV_DefComponent>();
                        linearRgvTable.OnInitialized(LinearRGV_DefComponentArray);
                        componentTables.Add(t_componentName, linearRgvTable);
                        break;
                    }
                case "CircularRGV_DefComponent":
                    {
                        size /= 20;
                        ComponentArray<CircularRGV_DefComponent> CircularRGV_DefComponentArray = new ComponentArray<CircularRGV_DefComponent>(size);
                        componentArrays.Add(t_componentName, CircularRGV_DefComponentArray);

                        BaseTable<CircularRGV_DefComponent> circularRgvTable = new BaseTable<CircularRGV_DefComponent>();
                        circularRgvTable.OnInitialized(CircularRGV_DefComponentArray);
                        componentTables.Add(t_componentName, circularRgvTable);
                        break;
                    }
                case "Size_DefComponent":
                    {
                        // Size_DefComponent keeps the full capacity, unlike most other definition
                        // components.
                        ComponentArray<Size_DefComponent> Size_DefComponentArray = new ComponentArray<Size_DefComponent>(size);
                        componentArrays.Add(t_componentName, Size_DefComponentArray);

                        BaseTable<Size_DefComponent> sizeTable = new BaseTable<Size_DefComponent>();
                        sizeTable.OnInitialized(Size_DefComponentArray);
                        componentTables.Add(t_componentName, sizeTable);
                        break;
                    }
                case "AppearanceComponent":
                    {
                        // Full capacity, with its dedicated AppearanceTable built on the same
                        // array.
                        ComponentArray<AppearanceComponent> AppearanceComponentArray = new ComponentArray<AppearanceComponent>(size);
                        componentArrays.Add(t_componentName, AppearanceComponentArray);

                        AppearanceTable appearanceTable = new AppearanceTable();
                        appearanceTable.OnInitialized(AppearanceComponentArray);
                        componentTables.Add(t_componentName, appearanceTable);
                        break;
                    }
                case "ForkStacker_DefComponent":
                    {
                        // Same twentieth-capacity pattern as Shelves_DefComponent.
                        size /= 20;
                        ComponentArray<ForkStacker_DefComponent> ForkStacker_DefComponentArray = new ComponentArray<ForkStacker_DefComponent>(size);
                        componentArrays.Add(t_componentName, ForkStacker_DefComponentArray);

                        BaseTable<ForkStacker_DefComponent> forkStackerTable = new BaseTable<ForkStacker_DefComponent>();
                        forkStackerTable.OnInitialized(ForkStacker_DefComponentArray);
                        componentTables.Add(t_componentName, forkStackerTable);
                        break;
                    }
                case "Type_DefComponent":
                    {
                        // This case divides by 10 instead: a MaxEntity of 2000 leaves 200 slots.
                        size /= 10;
                        ComponentArray<Type_DefComponent> Type_DefComponentArray = new ComponentArray<Type_DefComponent>(size);
                        componentArrays.Add(t_componentName, Type_DefComponentArray);

                        BaseTable<Type_DefComponent> typeTable = new BaseTable<Type_DefComponent>();
                        typeTable.OnInitialized(Type_DefComponentArray);
                        componentTables.Add(t_componentName, typeTable);
                        break;
                    }
                case "WrappingMachine_DefComponent":
                    {
                        // Also a tenth of MaxEntity.
                        size /= 10;
                        ComponentArray<WrappingMachine_DefComponent> WrappingMachine_DefComponentArray = new ComponentArray<WrappingMachine_DefComponent>(size);
                        componentArrays.Add(t_componentName, WrappingMachine_DefComponentArray);

                        BaseTable<WrappingMachine_DefComponent> wrappingMachineTable = new BaseTable<WrappingMachine_DefComponent>();
                        wrappingMachineTable.OnInitialized(WrappingMachine_DefComponentArray);
                        componentTables.Add(t_componentName, wrappingMachineTable);
                        break;
                    }
                case "CurveTrack_DefComponent":
                    {
                        // Also a tenth of MaxEntity.
                        size /= 10;
                        ComponentArray<CurveTrack_DefComponent> CurveTrack_DefComponentArray = new ComponentArray<CurveTrack_DefComponent>(size);
                        componentArrays.Add(t_componentName, CurveTrack_DefComponentArray);

                        BaseTable<CurveTrack_DefComponent> curveTrackTable = new BaseTable<CurveTrack_DefComponent>();
                        curveTrackTable.OnInitialized(CurveTrack_DefComponentArray);
                        componentTables.Add(t_componentName, curveTrackTable);
                        break;
                    }
                case "SpiralElevator_DefComponent":
                    {
                        // A twentieth of MaxEntity, like the shelf definitions.
                        size /= 20;
                        ComponentArray<SpiralElevator_DefComponent> SpiralElevator_DefComponentArray = new ComponentArray<SpiralElevator_DefComponent>(size);
                        componentArrays.Add(t_componentName, SpiralElevator_DefComponentArray);

                        BaseTable<SpiralElevator_DefComponent> spiralElevatorTable = new BaseTable<SpiralElevator_DefComponent>();
                        spiralElevatorTable.OnInitialized(SpiralElevator_DefComponentArray);
                        componentTables.Add(t_componentName, spiralElevatorTable);
                        break;
                    }
                case "RgvShelves_DefComponent":
                    {
                        // RgvShelves_DefComponent takes a tenth, while the variable and multi
                        // variants below take a twentieth.
                        size /= 10;
                        ComponentArray<RgvShelves_DefComponent> RgvShelves_DefComponentArray = new ComponentArray<RgvShelves_DefComponent>(size);
                        componentArrays.Add(t_componentName, RgvShelves_DefComponentArray);

                        BaseTable<RgvShelves_DefComponent> rgvShelvesTable = new BaseTable<RgvShelves_DefComponent>();
                        rgvShelvesTable.OnInitialized(RgvShelves_DefComponentArray);
                        componentTables.Add(t_componentName, rgvShelvesTable);
                        break;
                    }
                case "VariableRgvShelves_DefComponent":
                    {
                        size /= 20;
                        ComponentArray<VariableRgvShelves_DefComponent> VariableRgvShelves_DefComponentArray = new ComponentArray<VariableRgvShelves_DefComponent>(size);
                        componentArrays.Add(t_componentName, VariableRgvShelves_DefComponentArray);

                        BaseTable<VariableRgvShelves_DefComponent> variableRgvShelvesTable = new BaseTable<VariableRgvShelves_DefComponent>();
                        variableRgvShelvesTable.OnInitialized(VariableRgvShelves_DefComponentArray);
                        componentTables.Add(t_componentName, variableRgvShelvesTable);
                        break;
                    }
                case "MultiRgvShelves_DefComponent":
                    {
                        // A twentieth of MaxEntity.
                        size /= 20;
                        ComponentArray<MultiRgvShelves_DefComponent> MultiRgvShelves_DefComponentArray = new ComponentArray<MultiRgvShelves_DefComponent>(size);
                        componentArrays.Add(t_componentName, MultiRgvShelves_DefComponentArray);

                        BaseTable<MultiRgvShelves_DefComponent> multiRgvShelvesTable = new BaseTable<MultiRgvShelves_DefComponent>();
                        multiRgvShelvesTable.OnInitialized(MultiRgvShelves_DefComponentArray);
                        componentTables.Add(t_componentName, multiRgvShelvesTable);
                        break;
                    }
                case "CommonShelves_DefComponent":
                    {
                        size /= 20;
                        ComponentArray<CommonShelves_DefComponent> CommonShelves_DefComponentArray = new ComponentArray<CommonShelves_DefComponent>(size);
                        componentArrays.Add(t_componentName, CommonShelves_DefComponentArray);

                        BaseTable<CommonShelves_DefComponent> CommonShelvesTable = new BaseTable<CommonShelves_DefComponent>();
                        CommonShelvesTable.OnInitialized(CommonShelves_DefComponentArray);
                        componentTables.Add(t_componentName, CommonShelvesTable);
                        break;
                    }
                case "SimpleGroundStacking_DefComponent":
                    {
                        // A twentieth of MaxEntity; with a MaxEntity below 20, integer division
                        // gives a capacity of 0.
                        size /= 20;
                        ComponentArray<SimpleGroundStacking_DefComponent> SimpleGroundStacking_DefComponentArray = new ComponentArray<SimpleGroundStacking_DefComponent>(size);
                        componentArrays.Add(t_componentName, SimpleGroundStacking_DefComponentArray);

                        BaseTable<SimpleGroundStacking_DefComponent> SimpleGroundStackingTable = new BaseTable<SimpleGroundStacking_DefComponent>();
                        SimpleGroundStackingTable.OnInitialized(SimpleGroundStacking_DefComponentArray);
                        componentTables.Add(t_componentName, SimpleGroundStackingTable);
                        break;
                    }
                // An unknown name adds no key to either dictionary, which AddComponent detects by
                // checking again.
                default:
                    {
                        break;
                    }
            }
        }


        /// <summary>
        /// 创建指定名称、对应类型的组件实例
        /// </summary>
        /// <param name="t_componentName"></param>
        /// <param name="entity"></param>
        /// <param name="modelObj"></param>
        private void CreateInstanceOfComponent(string t_componentName, Entity entity, Transform modelObj)
        {
            // Dispatches from the runtime name to the generic overload. Its cases must stay in
            // step with RegisterComponentArray and GetComponentTypeByComponentName, because a name
            // missing here creates nothing while AddComponent still sets the signature bit.
            switch (t_componentName)
            {
                case "TransformComponent":
                    {
                        // The type argument must be the type whose table is stored under this
                        // name, or the as cast in the generic overload yields null.
                        CreateInstanceOfComponent<TransformComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "AdsorptionComponent":
                    {
                        CreateInstanceOfComponent<AdsorptionComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "AnimatorComponent":
                    {
                        CreateInstanceOfComponent<AnimatorComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "Shelves_DefComponent":
                    {
                        CreateInstanceOfComponent<Shelves_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "CommonShelves_DefComponent":
                    {
                        CreateInstanceOfComponent<CommonShelves_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "GroundShelves_DefComponent":
                    {
                        CreateInstanceOfComponent<GroundShelves_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "GroundStacking_DefComponent":
                    {
                        CreateInstanceOfComponent<GroundStacking_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "LinearRGV_DefComponent":
                    {
                        CreateInstanceOfComponent<LinearRGV_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "CircularRGV_DefComponent":
                    {
                        CreateInstanceOfComponent<CircularRGV_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "Size_DefComponent":
                    {
                        // Size_DefComponent is created like the others, even though it has the
                        // full capacity.
                        CreateInstanceOfComponent<Size_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "ForkStacker_DefComponent":
                    {
                        CreateInstanceOfComponent<ForkStacker_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "Type_DefComponent":
                    {
                        CreateInstanceOfComponent<Type_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "AppearanceComponent":
                    {
                        CreateInstanceOfComponent<AppearanceComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "WrappingMachine_DefComponent":
                    {
                        CreateInstanceOfComponent<WrappingMachine_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "CurveTrack_DefComponent":
                    {
                        CreateInstanceOfComponent<CurveTrack_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "SpiralElevator_DefComponent":
                    {
                        CreateInstanceOfComponent<SpiralElevator_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "RgvShelves_DefComponent":
                    {
                        CreateInstanceOfComponent<RgvShelves_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "VariableRgvShelves_DefComponent":
                    {
                        CreateInstanceOfComponent<VariableRgvShelves_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "MultiRgvShelves_DefComponent":
                    {
                        CreateInstanceOfComponent<MultiRgvShelves_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                case "SimpleGroundStacking_DefComponent":
                    {
                        // Each case passes the same name it matched, so the generic overload finds
                        // the table registered under it.
                        CreateInstanceOfComponent<SimpleGroundStacking_DefComponent>(t_componentName, entity, modelObj);
                        break;
                    }
                // An unmatched name creates nothing and returns silently.
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// 实例化对应组件的实例，并将参考对象给对应的实体(泛型)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t_componentName"></param>
        /// <param name="entity"></param>
        /// <param name="modelObj"></param>
        private void CreateInstanceOfComponent<T>(string t_componentName, Entity entity, Transform modelObj) where T : BaseComponent
        {
            (componentTables[t_componentName] as BaseTable<T>).SetAndCreateComponent(entity, modelObj);
        }

        #endregion
    }
}
