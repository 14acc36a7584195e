/*
 * Drives a robotic arm through two pick-and-place cycles: stacking goods onto a pallet layout and
 * unstacking goods from one. RoboticTray holds a per-path slot layout read from a CSV file. Each
 * cycle is a chain of DOTween tweens and coroutines. The base turns toward a point, the
 * inverse-kinematics target moves, and a coroutine polls a distance once per second until it is
 * close enough or a try limit runs out; then the next stage starts. One task runs at a time,
 * guarded by canStart, and the newest stage's coroutine is stored per path so RemoveTask can stop
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SyvoZo;
using Unity.Mathematics;
using UnityEngine;
using valsaTor.Extension;

public class RoboticArm : MonoBehaviour
{
    [SerializeField]
    private HybridInverseKinematicsNode mIKNode;
    [SerializeField]
    private Transform mEndPoint;

    /// <summary>
    /// Object being carried: the spawned replacement while stacking, or the pallet item while
    /// unstacking. RemoveTask returns it to the pool.
    /// </summary>
    private GameObject mTarget;
    /// <summary>
    /// Serves as the IK target while the arm carries or drops an item, so moving this transform
    /// moves the arm. Its local position is restored from mOrginPoint after each drop.
    /// </summary>
    [SerializeField]
    private GameObject orginPos;
    private RoboticTray mRoboticTray;
    [SerializeField]
    private Transform mRoboticTrayPos;
    [SerializeField]
    private Transform mRoboticTrayEndPos;
    /// <summary>
    /// Local position of orginPos captured at task start and again in DoMoveTarget; used to send
    /// the arm back to its rest point.
    /// </summary>
    private Vector3 mOrginPoint = new Vector3();
    /// <summary>
    /// One RoboticTray per path name, kept between calls, so repeated tasks on one path keep
    /// filling or emptying the same tray.
    /// </summary>
    private Dictionary<string, RoboticTray> trayMap;

    /// <summary>
    /// Key of the running task for trayMap and coroutineMap, and the value passed to every
    /// callback; set to an empty string when a task ends.
    /// </summary>
    private string currentPath;
    private Action<string> completeGetGoods;
    private Action<string> completePutGoods;
    private Action<string, GameObject> FinishGameObject;

    private Action<string, ECS.AnimatorSystem.GoodsInfo> PutGoodsAction;

    private ECS.AnimatorSystem.GoodsInfo currentGoods;

    [SerializeField]
    private Transform root;

    /// <summary>
    /// World point where unstacked goods are dropped; the arm aims 0.7 units above it.
    /// </summary>
    private Vector3 chaiDuoTargetPos;
    [SerializeField]
    private Transform b2, b1;

    /// <summary>
    /// Holds, per path, the coroutine of the most recently started stage, which RemoveTask stops.
    /// </summary>
    private Dictionary<string, Coroutine> coroutineMap;
    /// <summary>
    /// Latest base or end-effector tween; RemoveTask kills it so a pending OnComplete cannot start
    /// the next stage.
    /// </summary>
    private Tweener dotween;
    private ECS.MotionSimulationFuncs.BaseMotion currentMotion;

    // Start is called before the first frame update
    void Start()
    {
       
    }

    /// <summary>
    /// Helper object created once and reused. It is placed 0.7 above the item, the item is parented
    /// under it, and it is later parented to the end effector so the item travels with the arm.
    /// </summary>
    private GameObject Container;

    /// <summary>
    /// False from the start of a task until its last stage or RemoveTask; both task entry points
    /// return early while it is false.
    /// </summary>
    bool canStart = true;

    public bool CanStartTask()
    {
        return canStart;
    }

    /// <summary>
    /// Runs onFinish once after the given number of seconds, using this component's coroutine
    /// runner.
    /// </summary>
    public void Delay(float second, Action onFinish)
    {
        StartCoroutine(DelayCoroutine(second, onFinish));
    }

    IEnumerator DelayCoroutine(float second,Action onFinish)
    {
        yield return new WaitForSeconds(second);
        onFinish.Invoke();
    }

    /// <summary>
    /// Zeroes the two joints b1 and b2 before enabling the IK node, so each task begins from the
    /// same pose.
    /// </summary>
    public void StartIK()
    {

        b2.localEulerAngles = Vector3.zero;
        b1.localEulerAngles = Vector3.zero;

        mIKNode.enabled = true;

        mIKNode.ResetToZeroPose();

    }

    /// <summary>
    /// Resets the pose while the IK node is still enabled, then disables it and zeroes the joints.
    /// </summary>
    public void StopIK()
    {
        mIKNode.ResetToZeroPose();

        mIKNode.enabled = false;

        b2.localEulerAngles = Vector3.zero;
        b1.localEulerAngles = Vector3.zero;

    }


    /// <summary>
    /// Cancels a task by path. Only when the path is the running one does it kill the tween, send
    /// the arm to its rest pose, release the carried object and reopen canStart. Stopping the
    /// stored coroutine and destroying the tray happen for any known path.
    /// </summary>
    public void RemoveTask(String t_PathName)
    {
        if (!string.IsNullOrEmpty(currentPath) && currentPath.Equals(t_PathName))
        {
            if (dotween != null)
            {
                dotween.Kill();
            }

            orginPos.transform.localPosition = mOrginPoint;

            StopIK();
            mRoboticTrayEndPos.transform.DOLocalRotate(Vector3.zero, 1f);

            canStart = true;
            root.DOLocalRotate(Vector3.zero, 0.5f);
            if(mTarget != null)
            {
                PoolsManager.Instance.PushObj(mTarget.transform);
                mTarget = null;
            }


        }
        if(coroutineMap != null && coroutineMap.ContainsKey(t_PathName))
        {
            var corou = coroutineMap[t_PathName];
            if(corou != null)
            {
                StopCoroutine(corou);
            }
           
        }

        if(trayMap != null && trayMap.ContainsKey(t_PathName))
        {
            // The passed value is the RoboticTray component, whose OnDestroy returns its remaining
            // items to the pool.
            Destroy(trayMap[t_PathName]);
            trayMap.Remove(t_PathName);
        }
      
    }
    /// <param name="finishPallet">key:路径，value：物体</param>
    public void StartMaDuoTask(string palletName, string goodsName, string t_pathName, Vector3 palletPos, ECS.AnimatorSystem.GoodsInfo goods, Action<string> t_CompletDeliverGoods, Action<string> t_CompletRecGoods, Action<string, GameObject> finishPallet)
    {
        // Stacking entry point. It prepares the tray for this path, stores the callbacks, locks
        // canStart and starts the pickup of goods._GoodsObj. Calls made while another task runs
        // are dropped without calling any callback.
        if (!canStart)
        {
            return;
        }
        StartIK();
        if (trayMap == null)
        {
            trayMap = new Dictionary<string, RoboticTray>();
        }


        // A tray that exists for this path is reused, so its fill index continues from the earlier
        // task.
        if (trayMap.ContainsKey(t_pathName))
        {
            mRoboticTray = trayMap[t_pathName];
        }
        else
        {
            // A new tray is placed at palletPos, loads the slot layout and records the pallet and
            // goods names used later to build the finished stack.
            var t = new GameObject();
            t.transform.eulerAngles = Vector3.zero;
            mRoboticTray = t.AddComponent<RoboticTray>();
            t.gameObject.name = currentPath;
            t.layer = 8;
           
            mRoboticTray.gameObject.transform.position = palletPos;
            mRoboticTray.Init();
            mRoboticTray.SetPalletType(palletName, goodsName);
            trayMap.Add(t_pathName, mRoboticTray);
        }

        currentPath = t_pathName;

        // Rest point saved here and restored after each drop.
        mOrginPoint = orginPos.transform.localPosition;

        goods._GoodsObj.localScale = Vector3.one;
        currentGoods = goods;
        completeGetGoods = t_CompletRecGoods;

        completePutGoods = t_CompletDeliverGoods;
        FinishGameObject = finishPallet;

        canStart = false;
        mTarget = null;

        // Stage chain: StartGetPallet, CheckPallet, StartMoveToRoboticTray, DoMove,
        // CheckPutPallet.
        StartGetPallet(goods._GoodsObj.gameObject);

    }

    /// <summary>
    /// Turns the base toward the item, then swaps the item for a pooled copy via GetGoodsObj, aims
    /// the IK at Container and starts CheckPallet.
    /// </summary>
    public void StartGetPallet(GameObject target)
    {
        if(Container == null)
        {
            Container = new GameObject();
        }
       
        Container.transform.parent = null;
        Container.transform.position = target.transform.position;
        // The grab point is 0.7 above the item; for an item at (2, 0, 3), Container goes to (2,
        // 0.7, 3).
        Container.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 0.7f, target.transform.position.z);
        // The look point keeps the base's own height, so the tween turns the base only around the
        // vertical axis.
        dotween = root.DOLookAt(new Vector3(Container.transform.position.x, root.position.y, Container.transform.position.z), 1.5f).OnComplete(()=> {
            target.transform.SetParent(Container.transform);

            // The item was just parented under Container, so the spawned copy also sits under
            // Container and follows the arm, while the original is returned to the pool.
            GameObject go = mRoboticTray.GetGoodsObj(target);

            mTarget = go;

            mIKNode.targetTransform = Container.transform;

             // The map is created on first use; the entry for currentPath is then overwritten so
             // it holds the newest coroutine.
             var corou = StartCoroutine(CheckPallet());
            if (coroutineMap == null)
            {
                coroutineMap = new Dictionary<string, Coroutine>();
                coroutineMap.Add(currentPath, corou);
            }
            if (coroutineMap.ContainsKey(currentPath))
            {
                coroutineMap[currentPath] = corou;
            }
            else
            {
                coroutineMap.Add(currentPath, corou);
            }
        });
    }

    /// <summary>
    /// Pickup is complete: Container rides on the end effector 0.2 above it, the IK target returns
    /// to the rest point, completeGetGoods fires and DoMove begins.
    /// </summary>
    public void StartMoveToRoboticTray()
    {
        Container.transform.SetParent(mRoboticTrayEndPos.transform);
        Container.transform.localPosition = new Vector3(0,0.2f,0);

        orginPos.transform.localPosition = mOrginPoint;
        mIKNode.targetTransform = orginPos.transform;
     
        completeGetGoods?.Invoke(currentPath);
        var corou = StartCoroutine(DoMove());
        if (coroutineMap == null)
        {
            coroutineMap = new Dictionary<string, Coroutine>();
            coroutineMap.Add(currentPath, corou);
        }
        if (coroutineMap.ContainsKey(currentPath))
        {
            coroutineMap[currentPath] = corou;
        }
        else
        {
            coroutineMap.Add(currentPath, corou);
        }


    }

    /// <summary>
    /// Waits until the end effector is within 0.5 of the drop target, checking after 1 second and
    /// then at most 10 more times (about 11 seconds). It then aligns and attaches the item to the
    /// current slot and starts the return tween that ends the task.
    /// </summary>
    IEnumerator CheckPutPallet()
    {
        yield return new WaitForSeconds(1f);
        float dis = Vector3.Distance(mRoboticTrayEndPos.position, mIKNode.targetTransform.position);
        int index = 0;
        while(dis > 0.5f && index < 10)
        {
            yield return new WaitForSeconds(1f);
            Debug.Log("距离："+dis.ToString());
            dis = Vector3.Distance(mRoboticTrayEndPos.position, mIKNode.targetTransform.position);
            index++;
        }

        // The rotation comes from the slot at the tray's current index; AttachGoods advances that
        // index afterwards.
        Vector3 contentRotation = mRoboticTray.GetGoodsRotation();

        mRoboticTrayEndPos.transform.DORotate(contentRotation, 0.5f);

        mTarget.transform.DORotate(contentRotation, 0.5f);
        yield return new WaitForSeconds(1f);
        mRoboticTray.AttachGoods(mTarget);

     
        orginPos.transform.localPosition = mOrginPoint;

        // When the last slot is filled, the whole stack is replaced by one pooled model passed to
        // FinishGameObject, and the tray is destroyed and forgotten, so the next task on this path
        // starts a new tray.
        if (mRoboticTray.Finish)
        {
            var go = mRoboticTray.GetCompeleteGoods();
            FinishGameObject.Invoke(currentPath, go);
            Destroy(mRoboticTray);
            trayMap.Remove(currentPath);
        }


        // The task ends only when this 2-second return rotation completes, so canStart stays false
        // until then.
        dotween = mRoboticTrayEndPos.transform.DORotate(Vector3.zero, 2f).OnComplete(()=> {

            coroutineMap.Remove(currentPath);
            StopIK();
            // completePutGoods receives the finished path, and currentPath is cleared afterward.
            completePutGoods.Invoke(currentPath);
            currentPath = "";
            canStart = true;
        });



    }

    /// <summary>
    /// Waits until the end effector is within 0.75 of the rest target. This loop has no try limit.
    /// It then turns the base toward the next free slot and moves the IK target 0.7 above it.
    /// </summary>
    IEnumerator DoMove()
    {
        float dis = Vector3.Distance(mRoboticTrayEndPos.position, mIKNode.targetTransform.position);
        int index = 0;
        while(dis > 0.75f)
        {
            Debug.Log("距离：" + dis.ToString());
            
            yield return new WaitForSeconds(1f);
            dis = Vector3.Distance(mRoboticTrayEndPos.position, mIKNode.targetTransform.position);
            index++;
        }
        // Slot position and rotation are read before the tween, from the tray's index at that
        // moment.
        var targetPostion = mRoboticTray.GetGoodsPosition();
        var targetRotation = mRoboticTray.GetGoodsRotation();



        dotween = root.DOLookAt(new Vector3(targetPostion.x, root.position.y, targetPostion.z), 1f).OnComplete(() => {

            mRoboticTrayEndPos.transform.DORotate(targetRotation, 0.5f);
            mTarget.transform.DORotate(targetRotation, 0.5f);
            // The IK target is orginPos, so setting its world position here drives the arm over
            // the slot.
            orginPos.transform.position = new Vector3(targetPostion.x, targetPostion.y + 0.7f, targetPostion.z);

            var corou = StartCoroutine(CheckPutPallet());
            if (coroutineMap == null)
            {
                coroutineMap = new Dictionary<string, Coroutine>();
                coroutineMap.Add(currentPath, corou);
            }
            if (coroutineMap.ContainsKey(currentPath))
            {
                coroutineMap[currentPath] = corou;
            }
            else
            {
                coroutineMap.Add(currentPath, corou);
            }
        });

       
    }


    /// <summary>
    /// Waits until the carried item is within 0.6 of the end effector, checking after 1 second and
    /// then at most 10 more times. It then rotates the end effector to the item's angles and hands
    /// off to StartMoveToRoboticTray.
    /// </summary>
    IEnumerator CheckPallet()
    {
        yield return new WaitForSeconds(1f);
        float dis = Vector3.Distance(mRoboticTrayEndPos.position, mTarget.transform.position);
        int index = 0;
        while (dis > 0.6f && index < 10)
        {
            Debug.Log("距离：" + dis.ToString());
            yield return new WaitForSeconds(1f);
            dis = Vector3.Distance(mRoboticTrayEndPos.position, mTarget.transform.position);
            index++;
        }

        dotween = mRoboticTrayEndPos.transform.DORotate(mTarget.transform.eulerAngles, 2f).OnComplete(() => {
            StartMoveToRoboticTray();            
        });

     

    }
    #region 拆垛
    /// <summary>
    /// Unstacking entry point. It returns early while a task runs or while the motion reports the
    /// target cannot accept goods. Otherwise it builds or reuses the tray with its items, stores
    /// the callbacks and starts with the top item from GetPallet.
    /// </summary>
    public void StartChaiDuoTask(string palletName, string pathName, ECS.AnimatorSystem.GoodsInfo goods, Vector3 targetPos, Action<string, ECS.AnimatorSystem.GoodsInfo> putGoodsAction, Action<string> FinishAction,ECS.MotionSimulationFuncs.BaseMotion baseMotion)
    {
        if (!canStart)
        {
            return;
        }

        // The same check is repeated per item in CheckCanChaiGoods, which waits instead of
        // returning.
        if(!baseMotion.Call_IsCanIntoGoods(targetPos, pathName, goods._GoodsObj.name))
        {
            return;
        }

        StartIK();

        currentMotion = baseMotion;

        if (trayMap ==  null)
        {
            trayMap = new Dictionary<string, RoboticTray>();
        }

        currentPath = pathName;

        if (trayMap.ContainsKey(pathName))
        {
            mRoboticTray = trayMap[pathName];
        }
        else
        {
            // A new tray takes the pose of the incoming goods object and spawns the pallet plus
            // one item per layout row.
            var t = new GameObject();
            t.transform.eulerAngles = goods._GoodsObj.eulerAngles;
            mRoboticTray = t.AddComponent<RoboticTray>();
            t.gameObject.name = currentPath;
            t.layer = 8;
            mRoboticTray.gameObject.transform.position = goods._GoodsObj.position;
            mRoboticTray.Init();
            mRoboticTray.SetPalletGoodsType(palletName, goods);
            trayMap.Add(pathName,mRoboticTray);
        }
    
        mOrginPoint = orginPos.transform.localPosition;

        PutGoodsAction = putGoodsAction;
        // FinishAction is kept in completeGetGoods and is called only when the tray is empty.
        completeGetGoods = FinishAction;
        chaiDuoTargetPos = targetPos;

        canStart = false;
        mTarget = null;

        // GetPallet hands out items from the last slot toward the first.
        StartChaiDuo(mRoboticTray.GetPallet());


    }

    /// <summary>
    /// Polls once per second, without a limit, until the motion lets this item go to the drop
    /// point. It then puts Container 0.7 above the item, parents the item to it, turns the base and
    /// starts CheckGoods.
    /// </summary>
    IEnumerator CheckCanChaiGoods(GameObject target)
    {
        bool set = currentMotion.Call_IsCanIntoGoods(chaiDuoTargetPos, currentPath, target.name);

        while (!set)
        {
            Debug.Log("等1秒");
            yield return new WaitForSeconds(1f);
            set = currentMotion.Call_IsCanIntoGoods(chaiDuoTargetPos, currentPath, target.name);
        }


        
        if (Container == null)
        {
            Container = new GameObject();
        }

        Container.transform.parent = null;
        Container.transform.position = target.transform.position;
        Container.transform.position = new Vector3(target.transform.position.x, target.transform.position.y + 0.7f, target.transform.position.z);

        // Anything still left under Container from an earlier cycle is returned to the pool before
        // the new item is attached.
        if(Container.transform.childCount > 0)
        {
            PoolsManager.Instance.PushObj(Container.transform.GetChild(0));
        }
        target.transform.SetParent(Container.transform);



        dotween = root.DOLookAt(new Vector3(Container.transform.position.x, root.position.y, Container.transform.position.z), 2f).OnComplete(()=> {
            mTarget = target;
            mIKNode.targetTransform = Container.transform;
            
             var corou = StartCoroutine(CheckGoods());
            if (coroutineMap == null)
            {
                coroutineMap = new Dictionary<string, Coroutine>();
                coroutineMap.Add(currentPath, corou);
            }
            if (coroutineMap.ContainsKey(currentPath))
            {
                coroutineMap[currentPath] = corou;
            }
            else
            {
                coroutineMap.Add(currentPath, corou);
            }
        });
    }

    /// <summary>
    /// A null item means the pallet has nothing left to hand out, and the task is cancelled through
    /// RemoveTask.
    /// </summary>
    public void StartChaiDuo(GameObject target)
    {
        if (target == null)
        {
            RemoveTask(currentPath);
            return;
        }

        var corou = StartCoroutine(CheckCanChaiGoods(target));
        if (coroutineMap == null)
        {
            coroutineMap = new Dictionary<string, Coroutine>();
            coroutineMap.Add(currentPath, corou);
        }
        if (coroutineMap.ContainsKey(currentPath))
        {
            coroutineMap[currentPath] = corou;
        }
        else
        {
            coroutineMap.Add(currentPath, corou);
        }       
    }

    /// <summary>
    /// Measures from mRoboticTrayPos to Container, not from the end effector, and gives up after 5
    /// one-second waits. It then rotates the end effector to the item's angles and calls
    /// StartMoveToTargetPos.
    /// </summary>
    IEnumerator CheckGoods()
    {
        float dis = Vector3.Distance(mRoboticTrayPos.position, Container.transform.position);
        int index = 0;
        while (dis > 0.75f && index < 5)
        {
            Debug.Log("计算距离：" + dis.ToString());
            yield return new WaitForSeconds(1f);
            dis = Vector3.Distance(mRoboticTrayPos.position, Container.transform.position);
            index++;
        }

        dotween = mRoboticTrayEndPos.transform.DORotate(mTarget.transform.eulerAngles, 2f).OnComplete(() => {
            StartMoveToTargetPos();
        });
    }

    /// <summary>
    /// Same hand-off as StartMoveToRoboticTray without a callback: Container rides the end
    /// effector, and the IK returns to the rest point before DoMoveTarget.
    /// </summary>
    public void StartMoveToTargetPos()
    {
        Container.transform.SetParent(mRoboticTrayEndPos);
        Container.transform.localPosition = new Vector3(0, 0.2f, 0);

        orginPos.transform.localPosition = mOrginPoint;
        mIKNode.targetTransform = orginPos.transform;

        var corou = StartCoroutine(DoMoveTarget());
        if (coroutineMap == null)
        {
            coroutineMap = new Dictionary<string, Coroutine>();
            coroutineMap.Add(currentPath, corou);
        }
        if (coroutineMap.ContainsKey(currentPath))
        {
            coroutineMap[currentPath] = corou;
        }
        else
        {
            coroutineMap.Add(currentPath, corou);
        }
    }

    /// <summary>
    /// Waits until mEndPoint is within 0.35 of the drop target, for at most 5 one-second waits. It
    /// then releases the item to the caller and either starts the next item or ends the task.
    /// </summary>
    IEnumerator CheckPutGoods()
    {
        float dis = Vector3.Distance(mEndPoint.position, mIKNode.targetTransform.position);
        int index = 0;
        while (dis > 0.35f && index < 5)
        {
            yield return new WaitForSeconds(1f);
            Debug.Log("距离：" + dis.ToString());
            dis = Vector3.Distance(mEndPoint.position, mIKNode.targetTransform.position);
            index++;
        }
        mRoboticTrayEndPos.transform.DORotate(Vector3.zero, 0.5f);
        yield return new WaitForSeconds(1f);


        // Removing the item keeps palletList in step with the tray's index, which already points
        // below it.
        mRoboticTray.RemoveObj(mTarget);
        
        // A new GoodsInfo wraps the released item, moved under the pool's model root with zero
        // local rotation, so the caller receives the item itself.
        ECS.AnimatorSystem.GoodsInfo goods = new ECS.AnimatorSystem.GoodsInfo();
        goods._GoodsObj = mTarget.transform;
        goods._GoodsObj.parent = PoolsManager.Instance.modelRootObj;
        goods._GoodsObj.localEulerAngles = Vector3.zero;
        PutGoodsAction.Invoke(currentPath, goods);

        orginPos.transform.localPosition = mOrginPoint;


        // The next item is not requested until 2 seconds after the drop.
        yield return new WaitForSeconds(2f);

        if (!mRoboticTray.GetPalletIsEmpty())
        {
            StartChaiDuo(mRoboticTray.GetPallet());
        }
        else
        {
            // Last item done: the pallet's goods object is swapped for the tray, the map entries
            // for the path are removed and FinishAction receives the path.
            StopIK();
            mRoboticTray.CompleteChaiDuo();
            trayMap.Remove(currentPath);
            coroutineMap.Remove(currentPath);
            completeGetGoods.Invoke(currentPath);
            canStart = true;
            currentPath = "";
        }

    }


    /// <summary>
    /// Waits up to 4 seconds for mEndPoint to come within 0.06 of the rest target. It then saves
    /// the reached pose as the new rest point, straightens the end effector, turns the base toward
    /// chaiDuoTargetPos and moves the IK target 0.7 above it.
    /// </summary>
    IEnumerator DoMoveTarget()
    {
        float dis = Vector3.Distance(mEndPoint.position, mIKNode.targetTransform.position);
        int index = 0;
        while (dis > 0.06 && index < 4)
        {
            yield return new WaitForSeconds(1f);
            index++;
            dis = Vector3.Distance(mEndPoint.position, mIKNode.targetTransform.position);
        }
        mOrginPoint = orginPos.transform.localPosition;
        mRoboticTrayEndPos.transform.DORotate(Vector3.zero, 0.5f);
        yield return new WaitForSeconds(1f);

        dotween = root.DOLookAt(new Vector3(chaiDuoTargetPos.x, root.position.y, chaiDuoTargetPos.z), 1f).OnComplete(() => {

            orginPos.transform.position = new Vector3(chaiDuoTargetPos.x, chaiDuoTargetPos.y + 0.7f, chaiDuoTargetPos.z);

            var corou = StartCoroutine(CheckPutGoods());
            if (coroutineMap == null)
            {
                coroutineMap = new Dictionary<string, Coroutine>();
                coroutineMap.Add(currentPath, corou);
            }
            if (coroutineMap.ContainsKey(currentPath))
            {
                coroutineMap[currentPath] = corou;
            }
            else
            {
                coroutineMap.Add(currentPath, corou);
            }
        });

        

    }
    #endregion
}

/// <summary>
/// One CSV row of the tray layout: a slot's local position and its rotation about the vertical axis
/// in degrees.
/// </summary>
public class RoboicTrayData
{
    public float rotation;
    public float x;
    public float y;
    public float z;
}

/// <summary>
/// Keeps one pallet's slot layout and the items on it. The index field walks upward through the
/// layout when goods are attached and downward when items are handed out.
/// </summary>
public class RoboticTray : MonoBehaviour
{
    private List<RoboicTrayData> roboicTrayDatas;
 
    private Dictionary<string, GameObject> mPalletMap;
 
    public GameObject mPalletType;

    private List<GameObject> palletList;

    /// <summary>
    /// Set by AttachGoods once every layout slot has been filled.
    /// </summary>
    private bool finish = false;

    private bool isCreateGoods;

    public bool Finish
    {
        get
        {
            return finish;
        }
    }
    /// <summary>
    /// Loads the slot layout from the streaming-assets CSV; it must run before any method that
    /// reads roboicTrayDatas.
    /// </summary>
    public void Init()
    {
        if (roboicTrayDatas == null)
        {
            roboicTrayDatas = new List<RoboicTrayData>();   
        }

        roboicTrayDatas = CsvUtility.Read<RoboicTrayData>(System.IO.Path.Combine(Application.streamingAssetsPath,"Configs/Pallet/RoboicTrayData.csv"));

        if(mPalletMap == null)
        {
            mPalletMap = new Dictionary<string, GameObject>();
        }
    }

    Transform pallet;
    ECS.AnimatorSystem.GoodsInfo palletInfo;

    /// <summary>
    /// Stores the pallet object that OnDestroy returns to the pool.
    /// </summary>
    public void SetPallet(ECS.AnimatorSystem.GoodsInfo pallet)
    {
        this.pallet = pallet._GoodsObj;
        palletInfo = pallet;
    }

    string goodsName, palletID;
    /// <summary>
    /// Used for stacking: keeps the part of palletName before the first dash as the pallet ID, so
    /// "A-B" gives "A", and restarts filling at slot 0.
    /// </summary>
    public void SetPalletType(string palletName,string goodsName)
    {
        this.goodsName = goodsName;
        //木托盘-料箱
        palletID = palletName.Split("-")[0];

        index = 0;
    }

    ECS.AnimatorSystem.GoodsInfo goodsInfo;
    Transform palletTransform;
    /// <summary>
    /// Used for unstacking: spawns the pallet model under this tray and one goods object at every
    /// layout slot, then sets index to the last slot.
    /// </summary>
    public void SetPalletGoodsType(string palletName, ECS.AnimatorSystem.GoodsInfo goods)
    {
        goodsInfo = goods;
        //托盘类型为“木托盘-料箱”
        goodsName = palletName;

        string pallet = "木托盘";
        string goodsType = "料箱";

        // Without a dash, the default pallet and goods names are used. With one, the first part
        // names the pallet and the second part, minus its last character, names the goods; "P-Gx"
        // gives "P" and "G".
        if (palletName.Contains("-"))
        {
            var t = palletName.Split("-");
            pallet = t[0];
            goodsType = t[1];
            goodsType = goodsType.Remove(goodsType.Length - 1);
        }

        palletTransform = PoolsManager.Instance.NewObjFromAssetBundle(pallet, null);

        palletTransform.transform.parent = this.gameObject.transform;
        palletTransform.transform.localPosition = Vector3.zero;
        index = 0;

        if (palletList == null)
        {
            palletList = new List<GameObject>();
        }


        for (int i = 0; i < roboicTrayDatas.Count; i++)
        {
            var go = PoolsManager.Instance.NewObjFromAssetBundle(goodsType, transform);

            go.transform.SetParent(this.transform);

            go.Show();

            var t = roboicTrayDatas[index];
            go.transform.localPosition = new Vector3(t.x, t.y, t.z);
            go.transform.localEulerAngles = new Vector3(0, t.rotation, 0);
            palletList.Add(go.gameObject);
            go.transform.SetParent(this.gameObject.transform);
            index++;
        }
        
        // For a 12-row layout, index becomes 11, so the last spawned item is handed out first.
        index = palletList.Count - 1;
    }

    public int index = 0;

    /// <summary>
    /// Returns the item at index and steps index down. With three items, calls return items 2, 1, 0
    /// and then null, since index reaches -1.
    /// </summary>
    public GameObject GetPallet()
    {
        //已经到底了
        if (index < 0)
        {
            return null;
        }
        if (palletList == null || palletList.Count == 0)
        {
            return null;
        }

        GameObject go = palletList[index];
      
        index--;
        return go;
    }

    /// <summary>
    /// The removed item is the one just handed out, at the end of the list. For [a, b, c], after c
    /// leaves, index 1 still points to b.
    /// </summary>
    public void RemoveObj(GameObject obj)
    {
        if (palletList.Contains(obj))
        {
            palletList.Remove(obj);
        }
    }

    /// <summary>
    /// Returns the remaining listed items and the pallet set by SetPallet to the pool when the tray
    /// is destroyed.
    /// </summary>
    private void OnDestroy()
    {
       if(palletList != null && palletList.Count > 0)
        {
            foreach(var p in palletList)
            {
                if(p != null)
                {
                    PoolsManager.Instance.PushObj(p.transform);
                }
            }
        }

        if(pallet != null)
        {
            PoolsManager.Instance.PushObj(pallet);
        }
    }

    /// <summary>
    /// Empty once GetPallet has stepped index below zero, not when the list has no items.
    /// </summary>
    public bool GetPalletIsEmpty()
    {
        if (index < 0)
        {
            return true;
        }

        return false;
    }

    string mGoodsName;
    public void SetGoodsType(string goodsType)
    {
        mGoodsName = goodsType;
    }

    /// <summary>
    /// World position of the slot at the current index, from the layout's local coordinates through
    /// this tray's transform.
    /// </summary>
    public Vector3 GetGoodsPosition()
    {
        var t = roboicTrayDatas[index];
        float x = t.x;
        float y = t.y;
        float z = t.z;
        return this.transform.TransformPoint(new Vector3(x, y, z));

    }

    public Vector3 GetGoodsRotation()
    {
        float r = roboicTrayDatas[index].rotation;
        return new Vector3(0, r, 0);
    }

    /// <summary>
    /// Spawns a model named by goodsName with the same parent and pose as the given object, returns
    /// that object to the pool and hands back the copy.
    /// </summary>
    public GameObject GetGoodsObj(GameObject pallet)
    {

        //拿起来的物体路径
        Transform go = PoolsManager.Instance.NewObjFromAssetBundle(goodsName, null);
        go.transform.parent = pallet.transform.parent;
        go.transform.position = pallet.transform.position;
        go.transform.eulerAngles = pallet.transform.eulerAngles;
        PoolsManager.Instance.PushObj(pallet.transform);
        return go.gameObject;

    }


    /// <summary>
    /// Builds the finished-stack model name from the pallet ID, a dash, the goods name and a fixed
    /// suffix, and places it at the tray's pose under the pool's model root.
    /// </summary>
    public GameObject GetCompeleteGoods()
    {
        string goodsType = palletID + "-" + goodsName + "垛";
      
        Transform go = PoolsManager.Instance.NewObjFromAssetBundle(goodsType, null);
        go.transform.parent = PoolsManager.Instance.modelRootObj;
        go.transform.position = this.transform.position;
        go.transform.eulerAngles = this.transform.eulerAngles;

        return go.gameObject;
    }


    /// <summary>
    /// Returns the pallet's original goods object to the pool and points that shared GoodsInfo at
    /// this tray's transform instead.
    /// </summary>
    public void CompleteChaiDuo()
    {
        if(goodsInfo != null)
        {
            PoolsManager.Instance.PushObj(goodsInfo._GoodsObj);
            goodsInfo._GoodsObj = this.gameObject.transform;
        }
    }

    /// <summary>
    /// Snaps the goods into the slot at index, at unit scale and the slot's rotation, then advances
    /// index.
    /// </summary>
    public void AttachGoods(GameObject goods)
    {
        var t = roboicTrayDatas[index];
        float x = t.x;
        float y = t.y;
        float z = t.z;
        if (palletList == null)
        {
            palletList = new List<GameObject>();
        }
        goods.transform.SetParent(this.transform);
        goods.transform.localScale = Vector3.one;
        goods.transform.localPosition = new Vector3(x, y, z);

        float r = roboicTrayDatas[index].rotation;
        goods.transform.localEulerAngles = new Vector3(0, r, 0);

        index++;

        palletList.Add(goods);

        // For a 12-row layout, the twelfth attach brings index to 12 and marks the tray finished.
        if(index == roboicTrayDatas.Count)
        {
            finish = true;
        }

    }
}
