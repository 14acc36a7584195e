/*
 * Gizmo handles that turn EventSystem pointer events into move, plane-move, rotate and scale
 * requests on a shared TransformGizmos. InitializedAxis must run first, because it creates the
 * material that the enter and exit handlers recolour. Begin-drag captures the drag geometry, calls
 * Call_StartTheOperate and sets _isDraging. Drag events then forward each step's offset, angle or
 * scale, and end-drag calls Call_OverTheOperate. The subclasses override the begin and drag steps,
 * and the plane and rotate handles reuse the base's plane-intersection helper.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 坐标轴项
/// </summary>
public class AxisItem : MonoBehaviour
{
    protected Transform _bindObj;

    MeshRenderer _meshR;
    protected Material _material;               //材质球
    public Color _defaultColor;                 //坐标轴默认颜色
    protected Color _enterColor;                //鼠标移入坐标轴颜色

    protected Vector2 _dragDir;                 //拖拽方向在屏幕上的投影向量
    /// <summary>
    /// After begin-drag this holds the reciprocal of the squared length, so the drag step
    /// multiplies instead of dividing.
    /// </summary>
    protected float _magOfDragDir;              //投影向量幅值的平方
    protected Vector3 _dragMoveDir;
    protected Vector2 _lastMousePos;            //上一次鼠标的位置
    protected Vector2 _offset;
    protected bool _isDraging;

    protected TransformGizmos _transformGizmos;

    /// <summary>
    /// 初始化坐标轴
    /// </summary>
    public virtual void InitializedAxis(TransformGizmos t_TransformGizmos, Shader t_Shader, Color t_EnterColor)
    {
        _material = new Material(t_Shader);
        _meshR = transform.GetComponent<MeshRenderer>();
        if (_meshR != null)
            _meshR.sharedMaterial = _material;
        _transformGizmos = t_TransformGizmos;
        _enterColor = t_EnterColor;
        _material.SetFloat("_CullFace", 2f);
        _material.SetColor("_MainColor", _defaultColor);
    }

    /// <summary>
    /// Intersects the mouse ray with the plane through this handle whose normal is t_planeN.
    /// t_lastPos is only read, as the fallback for a near-parallel ray or a rejected hit. The
    /// product of the origin's signed distance and the direction dot must not exceed t_lineValue,
    /// which makes the ray head toward the plane. Example: origin 5 above the plane and dot -0.5
    /// give a product of -2.5, which passes -0.1, and the hit lies 5/0.5 = 10 along the ray.
    /// </summary>
    protected Vector3 GetThePlanePos(Vector3 t_planeN, ref Vector3 t_lastPos, float t_lineValue)
    {
        Ray t_ray = GameGizmos.Instance.MainCamera.ScreenPointToRay(Input.mousePosition);
        float t_dot = Vector3.Dot(t_ray.direction, t_planeN);
        if (Mathf.Abs(t_dot) < 0.01f)
            return t_lastPos;
        float t_LvalDot = Vector3.Dot((t_ray.origin - transform.position), t_planeN);
        if (t_LvalDot * t_dot > t_lineValue) return t_lastPos;
        t_dot = Mathf.Abs(t_dot);
        t_LvalDot = Mathf.Abs(t_LvalDot);
        return t_ray.origin + t_ray.direction * (t_LvalDot / t_dot);
    }



    /**************************************鼠标移至坐标轴事件开始**************************************/
    public void Event_MouseEnterAxisTrans(BaseEventData eventData)
    {
        _material.SetColor("_MainColor", _enterColor);
    }

    public virtual void Event_MouseBeginDragAxisTrans(BaseEventData eventData)
    {
        // A camera looking almost straight down the axis would project it to a near-zero screen
        // vector, so the drag is refused and _isDraging stays false.
        _dragMoveDir = transform.forward;
        _isDraging = false;
        if (Mathf.Abs(Vector3.Dot(GameGizmos.Instance.MainCamera.transform.forward, _dragMoveDir)) > 0.97f)
            return;
        Vector2 t_pos = GameGizmos.Instance.MainCamera.WorldToScreenPoint(transform.position);
        Vector2 t_forward = GameGizmos.Instance.MainCamera.WorldToScreenPoint(transform.position + _dragMoveDir);
        _dragDir = t_forward - t_pos;
        _magOfDragDir = Vector2.SqrMagnitude(_dragDir);
        _magOfDragDir = 1 / _magOfDragDir;

        _lastMousePos = Input.mousePosition;
        _transformGizmos.Call_StartTheOperate();
        _isDraging = true;
    }

    public virtual void Event_MouseDragingAxisTrans(BaseEventData eventData)
    {
        if (!_isDraging) return;
        _offset.x = Input.mousePosition.x - _lastMousePos.x;
        _offset.y = Input.mousePosition.y - _lastMousePos.y;
        // With d = _dragDir, Dot(offset, d)/|d|² turns pixels into world units along the axis.
        // Example: an axis projecting to (100, 0) and a mouse move of (50, 20) give 5000/10000 =
        // 0.5 units.
        _transformGizmos.Call_AddOffsetToTransformGizmos(Vector2.Dot(_offset, _dragDir) * _magOfDragDir * _dragMoveDir);
        _lastMousePos.x = Input.mousePosition.x;
        _lastMousePos.y = Input.mousePosition.y;
    }

    public virtual void Event_MouseEndDragAxisTrans(BaseEventData eventData)
    {
        if (!_isDraging) return;
        _transformGizmos.Call_OverTheOperate();
    }

    public void Event_MouseExitAxisTrans(BaseEventData eventData)
    {
        _material.SetColor("_MainColor", _defaultColor);
    }
}

/// <summary>
/// 平面矢量
/// </summary>
public class PlaneAxisItem : AxisItem
{
    private Vector3 _lastModelPos;
    private Vector3 _currModelPos;
    private float _forwardDis2Obj;

    public override void Event_MouseBeginDragAxisTrans(BaseEventData eventData)
    {
        _lastModelPos = GetThePlanePos(transform.up, ref _lastModelPos, -0.1f);
        _transformGizmos.Call_StartTheOperate();
        _isDraging = true;
    }


    public override void Event_MouseDragingAxisTrans(BaseEventData eventData)
    {
        // The stricter -0.3 threshold rejects glancing rays; a rejected hit returns _lastModelPos,
        // so this frame's offset is zero.
        _currModelPos = GetThePlanePos(transform.up, ref _lastModelPos, -0.3f);
        _dragMoveDir = _currModelPos - _lastModelPos;
        _transformGizmos.Call_AddOffsetToTransformGizmos(_dragMoveDir);

        _lastModelPos = _currModelPos;
    }
}

/// <summary>
/// 旋转轴
/// </summary>
public class RotateAxisItem : AxisItem
{
    Vector3 lastPos, newPos;
    public override void InitializedAxis(TransformGizmos t_TransformGizmos, Shader t_Shader, Color t_EnterColor)
    {
        base.InitializedAxis(t_TransformGizmos, t_Shader, t_EnterColor);
        _material.SetFloat("_CullFace", 0f);
    }

    public override void Event_MouseBeginDragAxisTrans(BaseEventData eventData)
    {
        _dragMoveDir = transform.up;
        lastPos = GetThePlanePos(_dragMoveDir, ref lastPos, -0.0001f);
        _transformGizmos.Call_StartTheOperate();
        _isDraging = true;
    }

    public override void Event_MouseDragingAxisTrans(BaseEventData eventData)
    {
        newPos = GetThePlanePos(_dragMoveDir, ref lastPos, -0.0001f);
        float val = Vector3.SignedAngle(lastPos - transform.position, newPos - transform.position, _dragMoveDir);
        // Turns under 10 degrees are ignored and lastPos is kept, so small moves add up until they
        // reach 10.
        if (Mathf.Abs(val) < 10)
            return;
        // The angle is rounded to a multiple of 10, so 23 sends 20 and -16 sends -20. lastPos then
        // moves to the new hit, dropping the 3 degrees left over from 23.
        _transformGizmos.Call_AddRotateToTransformGizmos(_dragMoveDir, Mathf.RoundToInt(val / 10) * 10);
        lastPos = newPos;
    }
}

/// <summary>
/// 缩放节点
/// </summary>
public class ScaleAxisItem : AxisItem
{
    public bool IsUseScreenDir = false;
    public Vector3 _scaleDir;           //操作缩放的方向
    Vector3 _defaultScale;              //被影响缩放的默认缩放
    float _scaleDecay;
    public override void InitializedAxis(TransformGizmos t_TransformGizmos, Shader t_Shader, Color t_EnterColor)
    {
        base.InitializedAxis(t_TransformGizmos, t_Shader, t_EnterColor);
        if (transform.childCount != 0)
        {
            var t_MeshR = transform.GetChild(0).GetComponent<MeshRenderer>();
            if (t_MeshR != null)
                t_MeshR.sharedMaterial = _material;
        }
        // Axes outside _scaleDir stay at 1. _scaleDir (1,0,0) gives (0,1,1), so the drag sends
        // (power,1,1); (1,1,1) gives zero and uniform scaling.
        _defaultScale = Vector3.one - _scaleDir;
    }

    public override void Event_MouseBeginDragAxisTrans(BaseEventData eventData)
    {
        _isDraging = false;
        if (IsUseScreenDir)
        {
            // Screen mode ignores the camera: upward mouse motion gives a positive exponent,
            // weighted by 50.
            _dragDir = Vector2.up * 50f;
        }
        else
        {
            _dragMoveDir = transform.forward;
            if (Mathf.Abs(Vector3.Dot(GameGizmos.Instance.MainCamera.transform.forward, _dragMoveDir)) > 0.97f)
                return;
            Vector2 t_pos = GameGizmos.Instance.MainCamera.WorldToScreenPoint(transform.position);
            Vector2 t_forward = GameGizmos.Instance.MainCamera.WorldToScreenPoint(transform.position + _dragMoveDir);
            _dragDir = t_forward - t_pos;
        }
        _lastMousePos = Input.mousePosition;
        _transformGizmos.Call_StartTheOperate();
        _isDraging = true;
        _scaleDecay = 1.0f;
    }

    public override void Event_MouseDragingAxisTrans(BaseEventData eventData)
    {
        if (!_isDraging) return;
        _offset.x = Input.mousePosition.x - _lastMousePos.x;
        _offset.y = Input.mousePosition.y - _lastMousePos.y;
        float t_power = GetAndCalculateThePower();
        t_power = Mathf.Pow(2f, t_power);
        _transformGizmos.Call_AddScaleOffsetToTransformGizmos(t_power * _scaleDir + _defaultScale);
        _lastMousePos = Input.mousePosition;
    }

    /// <summary>
    /// Returns this frame's exponent, damped by the running total in _scaleDecay, which is reset to
    /// 1 at begin. Example in screen mode: 10 px up gives 10·50·0.002 = 1, the decay becomes 2 and
    /// the result is 0.5, so 2^0.5 ≈ 1.414 goes into the scale vector.
    /// </summary>
    protected virtual float GetAndCalculateThePower()
    {
        float t_Val = Vector2.Dot(_offset, _dragDir);
        t_Val *= .002f;
        _scaleDecay += t_Val;
        // Max keeps the divisor at least 1 after a net downward drag.
        return t_Val / Mathf.Max(_scaleDecay, 1f);
    }
}
