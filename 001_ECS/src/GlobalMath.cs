/*
 * Static geometry and conversion helpers: rectangle containment tests, axis-aligned bounds built
 * from oriented half-extent vectors, XZ-plane and 3D distances, move-completion checks, int bit
 * flags, vector rounding, and text forms of vectors and colors. The bound methods only widen the
 * max and min passed by ref, so a caller seeds them and folds in many boxes. Float text uses the
 * invariant culture for both writing and parsing, while the integer forms use the current culture.
 */
using System.Globalization;
using UnityEngine;

public static class GlobalMath
{
    /// <summary>
    /// 一个点是否在一个由半长宽限制的矩形内，前提：t_point 已经依赖矩形平面
    /// </summary>
    /// <param name="t_point"></param>
    /// <param name="t_ractCenter"></param>
    /// <param name="t_halfLength"></param>
    /// <param name="t_lengthDir"></param>
    /// <param name="t_halfWidth"></param>
    /// <param name="t_widthDir"></param>
    /// <returns></returns>
    public static bool IsPointInTheRectangle(Vector3 t_point, Vector3 t_ractCenter, float t_halfLength, Vector3 t_lengthDir, float t_halfWidth, Vector3 t_widthDir)
    {
        // Each dot product gives the point's local coordinate only when the axis direction has
        // unit length. The test is strict, so a point on the edge is outside. Example: center at
        // the origin, lengthDir (1,0,0), halfLength 2 and point (2,0,0) give 2 < 2, which is
        // false.
        t_point -= t_ractCenter;
        if (Mathf.Abs(Vector3.Dot(t_point, t_lengthDir)) < t_halfLength && Mathf.Abs(Vector3.Dot(t_point, t_widthDir)) < t_halfWidth)
            return true;
        return false;
    }

    /// <summary>
    /// 一个点是否在一个由半长宽限制的矩形内，前提：t_point 已经依赖矩形平面
    /// </summary>
    /// <param name="t_point">XZ平面</param>
    /// <param name="t_ractCenter"></param>
    /// <param name="t_halfLength"></param>
    /// <param name="t_halfWidth"></param>
    /// <returns></returns>
    public static bool IsPointInTheRectangle(Vector3 t_point, Vector3 t_ractCenter, float t_halfLength, float t_halfWidth)
    {
        // Y is ignored. X is measured against the half length and z against the half width, both
        // strictly.
        t_point -= t_ractCenter;
        if (Mathf.Abs(t_point.x) < t_halfLength && Mathf.Abs(t_point.z) < t_halfWidth)
            return true;
        return false;
    }

    public static bool IsPointInTheRectangle(Vector2 t_point, Vector2 t_ractCenter, float t_halfLength, float t_halfWidth)
    {
        // The Vector2 y component plays the role of the width axis.
        t_point -= t_ractCenter;
        if (Mathf.Abs(t_point.x) < t_halfLength && Mathf.Abs(t_point.y) < t_halfWidth)
            return true;
        return false;
    }

    /// <summary>
    /// 根据OBB包围盒的值，获取包围盒的最大值和最小值
    /// </summary>
    /// <param name="t_centerPos">包围盒的中心坐标</param>
    /// <param name="t_HalfSizeF">包围盒的Z轴半长</param>
    /// <param name="t_HalfSizeR">包围盒的X轴半长</param>
    /// <param name="t_HalfSizeU">包围盒的Y轴半长</param>
    /// <param name="t_rectMaxPos">输出最大值作为起始参数</param>
    /// <param name="t_rectMinPos">输出最小值作为起始参数</param>
    public static void GetTheBoundRect(Vector3 t_centerPos,
        Vector3 t_HalfSizeF, Vector3 t_HalfSizeR, Vector3 t_HalfSizeU,
        ref Vector3 t_rectMaxPos, ref Vector3 t_rectMinPos)
    {
        // On each world axis, the box's reach is the sum of the absolute components of its three
        // half-axis vectors. Example: F (0.707,0,0.707), R (0.707,0,-0.707) and U (0,1,0) give an
        // offset of (1.414,1,1.414).
        Vector3 o_offset = Vector3.zero;

        o_offset.x += Mathf.Abs(t_HalfSizeF.x) + Mathf.Abs(t_HalfSizeR.x) + Mathf.Abs(t_HalfSizeU.x);

        o_offset.y += Mathf.Abs(t_HalfSizeF.y) + Mathf.Abs(t_HalfSizeR.y) + Mathf.Abs(t_HalfSizeU.y);

        o_offset.z += Mathf.Abs(t_HalfSizeF.z) + Mathf.Abs(t_HalfSizeR.z) + Mathf.Abs(t_HalfSizeU.z);
        Vector3 o_pos = o_offset + t_centerPos;
        // Components are only raised, never lowered, so t_rectMaxPos must start at or below every
        // expected value. Otherwise the seed itself becomes the result.
        if (o_pos.x > t_rectMaxPos.x)
            t_rectMaxPos.x = o_pos.x;
        if (o_pos.y > t_rectMaxPos.y)
            t_rectMaxPos.y = o_pos.y;
        if (o_pos.z > t_rectMaxPos.z)
            t_rectMaxPos.z = o_pos.z;
        o_pos = t_centerPos - o_offset;
        if (o_pos.x < t_rectMinPos.x)
            t_rectMinPos.x = o_pos.x;
        if (o_pos.y < t_rectMinPos.y)
            t_rectMinPos.y = o_pos.y;
        if (o_pos.z < t_rectMinPos.z)
            t_rectMinPos.z = o_pos.z;
    }

    /// <summary>
    /// 根据OBB包围盒的值，获取XZ面的包围盒的最大值和最小值
    /// </summary>
    /// <param name="t_centerPos"></param>
    /// <param name="t_HalfSizeF"></param>
    /// <param name="t_HalfSizeR"></param>
    /// <param name="t_rectMaxPos"></param>
    /// <param name="t_rectMinPos"></param>
    public static void GetTheBoundRect(Vector3 t_centerPos,
        Vector3 t_HalfSizeF, Vector3 t_HalfSizeR,
        ref Vector2 t_rectMaxPos, ref Vector2 t_rectMinPos)
    {
        // U is left out, so height does not count. The Vector2 y receives the world z.
        Vector3 o_offset = Vector3.zero;

        o_offset.x += Mathf.Abs(t_HalfSizeF.x) + Mathf.Abs(t_HalfSizeR.x);

        o_offset.z += Mathf.Abs(t_HalfSizeF.z) + Mathf.Abs(t_HalfSizeR.z);
        Vector3 o_pos = o_offset + t_centerPos;
        if (o_pos.x > t_rectMaxPos.x)
            t_rectMaxPos.x = o_pos.x;
        if (o_pos.z > t_rectMaxPos.y)
            t_rectMaxPos.y = o_pos.z;
        o_pos = t_centerPos - o_offset;
        if (o_pos.x < t_rectMinPos.x)
            t_rectMinPos.x = o_pos.x;
        if (o_pos.z < t_rectMinPos.y)
            t_rectMinPos.y = o_pos.z;
    }

    /// <summary>
    /// 根据OBB包围盒的值，获取包围盒的最大值和最小值
    /// </summary>
    /// <param name="t_centerPos">包围盒的中心坐标</param>
    /// <param name="t_rectMaxPos">输出最大值作为起始参数</param>
    /// <param name="t_rectMinPos">输出最小值作为起始参数</param>
    public static void GetTheBoundRectByCenter(Vector3 t_centerPos, ref Vector3 t_rectMaxPos, ref Vector3 t_rectMinPos)
    {

        // Treats the point as a box of zero size. The same seeding rule applies to both refs.
        if (t_centerPos.x > t_rectMaxPos.x)
            t_rectMaxPos.x = t_centerPos.x;
        if (t_centerPos.y > t_rectMaxPos.y)
            t_rectMaxPos.y = t_centerPos.y;
        if (t_centerPos.z > t_rectMaxPos.z)
            t_rectMaxPos.z = t_centerPos.z;

        if (t_centerPos.x < t_rectMinPos.x)
            t_rectMinPos.x = t_centerPos.x;
        if (t_centerPos.y < t_rectMinPos.y)
            t_rectMinPos.y = t_centerPos.y;
        if (t_centerPos.z < t_rectMinPos.z)
            t_rectMinPos.z = t_centerPos.z;
    }

    public static float CalculateDistanceXZ(Vector3 point1, Vector3 point2)
    {
        // For comparisons, use the square version below to avoid the root.
        return Mathf.Sqrt(CalculateDistanceSquareXZ(point1, point2));
    }

    public static float CalculateDistanceSquareXZ(Vector3 point1, Vector3 point2)
    {
        float x = point1.x - point2.x;
        float z = point1.z - point2.z;
        // Example: (0,5,0) and (3,9,4) give 9 + 16 = 25, because y is ignored.
        return x * x + z * z;
    }

    public static float CalculateDistanceSquare(Vector3 point1, Vector3 point2)
    {
        float x = point1.x - point2.x;
        float y = point1.y - point2.y;
        float z = point1.z - point2.z;
        return x * x + y * y + z * z;
    }

    public static float CalculateTheDistanceOfMHD_XZ(Vector3 point1, Vector3 point2)
    {
        float x = point1.x - point2.x;
        float z = point1.z - point2.z;
        // Sum of the absolute x and z differences. Example: (1,0,1) and (4,0,-1) give 3 + 2 = 5.
        return Mathf.Abs(x) + Mathf.Abs(z);
    }

    public static float CalculateTheMaxDistanceOfMHD_XZ(Vector3 point1, Vector3 point2)
    {
        float x = point1.x - point2.x;
        float z = point1.z - point2.z;
        // The larger of the absolute x and z differences; for the example above, 3.
        return Mathf.Max(Mathf.Abs(x), Mathf.Abs(z));
    }

    public static float CalculateTheMinDistanceOfMHD_XZ(Vector3 point1, Vector3 point2)
    {
        float x = point1.x - point2.x;
        float z = point1.z - point2.z;
        // The smaller of them; for the example above, 2.
        return Mathf.Min(Mathf.Abs(x), Mathf.Abs(z));
    }

    public static bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
    {
        t_targetPos -= t_pos;
        Vector3 o_vec3 = new Vector3(Mathf.Abs(t_targetPos.x), Mathf.Abs(t_targetPos.y), Mathf.Abs(t_targetPos.z));

        // Picks the axis with the most distance left and reports completion when that distance is
        // below the step on the same axis. Ties go to the later axis: when x equals z and both
        // exceed y, the z check runs. Example: a remaining (0.05,0,0.02) with step (0.1,0,0.1)
        // returns true.
        if (o_vec3.x > o_vec3.y)
        {
            if (o_vec3.x > o_vec3.z)
            {
                if (o_vec3.x < Mathf.Abs(t_moveDelta.x))
                    return true;
            }
            else
            {
                if (o_vec3.z < Mathf.Abs(t_moveDelta.z))
                    return true;
            }
        }
        else if (o_vec3.y > o_vec3.z)
        {
            if (o_vec3.y < Mathf.Abs(t_moveDelta.y))
                return true;
        }
        else
        {
            if (o_vec3.z < Mathf.Abs(t_moveDelta.z))
                return true;
        }
        return false;
    }

    private static bool IsCompleteTheMove_XZ(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
    {
        t_targetPos.x -= t_pos.x;
        // True once the target lies behind the move direction on x or z, meaning it was passed.
        // Step components no larger than 0.0001 are ignored. Example: pos.x 5, target.x 4.9,
        // step.x 0.1 give -0.1 * 0.1 < 0, which is true.
        if (t_targetPos.x * t_moveDelta.x < 0 && Mathf.Abs(t_moveDelta.x) > 0.0001f)
            return true;
        t_targetPos.z -= t_pos.z;
        if (t_targetPos.z * t_moveDelta.z < 0 && Mathf.Abs(t_moveDelta.z) > 0.0001f)
            return true;
        return false;
    }

    #region 改变Int整数中的某一位
    /// <summary>
    /// 修改Int指定位信息
    /// </summary>
    /// <param name="number">原Int</param>
    /// <param name="position">修改的位置</param>
    /// <param name="bitValue">修改为s值</param>
    /// <returns>新的Int</returns>
    public static int ModifyBit(this int number, int position, int bitValue)
    {
        // Any non-zero bitValue sets the bit, and zero clears it. C# masks an int shift count to
        // its low five bits, so position 33 acts as 1. Example: 5 (101) at position 1 with value 1
        // gives 7.
        return bitValue != 0 ? number | (1 << position) : number & ~(1 << position);
    }

    /// <summary>
    /// 获取当前Int的第某位是否为True
    /// </summary>
    /// <param name="number">原Int</param>
    /// <param name="_Mask">第几位</param>
    /// <returns></returns>
    public static int GetIntegerSomeBit(int number, int _Mask)
    {
        // Yields only 0 or 1, including for negative numbers. Example: 6 (110) with bit 1 gives 1.
        return (number >> _Mask) & 1;
    }

    public static bool IsMatchByBit(this int t_waitCheckInt, int t_targetInt)
    {
        // True when every bit of t_targetInt is also set in the checked value, so a target of 0
        // always matches. Example: 1110 and 0110 give true.
        return (t_waitCheckInt & t_targetInt) == t_targetInt;
    }
    #endregion

    public static bool IsByteEven(byte number)
    {
        // Tests only the lowest bit.
        return (number & 1) == 0;
    }

    public static Vector3Int TransformVec3ToVec3Int(Vector3 vector3)
    {
        // Mathf.RoundToInt sends halves to the even integer, so 2.5 becomes 2 and 3.5 becomes 4.
        return new Vector3Int(
            Mathf.RoundToInt(vector3.x),
            Mathf.RoundToInt(vector3.y),
            Mathf.RoundToInt(vector3.z)
            );
    }

    /// <summary>
    /// The format uses the invariant culture, so a decimal comma cannot add extra fields when
    /// parsed back.
    /// </summary>
    public static string TransformVec3ToString(Vector3 t_vec3)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", t_vec3.x, t_vec3.y, t_vec3.z);
    }

    public static string TransformVec2ToString(Vector2 t_vec2)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1}", t_vec2.x, t_vec2.y);
    }

    public static Vector3 TransformStringToVec3(string t_content)
    {
        // Missing fields stay 0, and fields past the third are ignored. TryParse writes 0 when it
        // fails, so "1.5,abc" gives (1.5,0,0).
        string[] contents = t_content.Split(",");
        Vector3 v3 = Vector3.zero;
        if (contents.Length == 0)
            return v3;
        float.TryParse(contents[0], NumberStyles.Float, CultureInfo.InvariantCulture, out v3.x);
        if (contents.Length == 1)
            return v3;
        float.TryParse(contents[1], NumberStyles.Float, CultureInfo.InvariantCulture, out v3.y);
        if (contents.Length == 2)
            return v3;
        float.TryParse(contents[2], NumberStyles.Float, CultureInfo.InvariantCulture, out v3.z);
        return v3;
    }

    public static string TransformVec3IntToString(Vector3Int t_vec3)
    {
        // The inverse of TransformStringToVec3Int, using the same comma layout.
        return string.Format("{0},{1},{2}", t_vec3.x, t_vec3.y, t_vec3.z);
    }

    public static string TransformVec2IntToString(Vector2Int t_vec2Int)
    {
        return string.Format("{0},{1}", t_vec2Int.x, t_vec2Int.y);
    }

    public static Vector3Int TransformStringToVec3Int(string t_content)
    {
        // Each failed field becomes 0 rather than keeping the previous field's value, because
        // TryParse resets its out value. Example: "3,-2" gives (3,-2,0).
        string[] contents = t_content.Split(",");
        Vector3Int v3 = Vector3Int.zero;
        int value = 0;
        if (contents.Length == 0)
            return v3;
        int.TryParse(contents[0], out value);
        v3.x = value;
        if (contents.Length == 1)
            return v3;
        int.TryParse(contents[1], out value);
        v3.y = value;
        if (contents.Length == 2)
            return v3;
        int.TryParse(contents[2], out value);
        v3.z = value;
        return v3;
    }

    public static Vector2Int TransformStringToVec2Int(string t_content)
    {
        // Same rules with two fields. Fields past the second are ignored.
        string[] contents = t_content.Split(",");
        Vector2Int v3 = Vector2Int.zero;
        int value = 0;
        if (contents.Length == 0)
            return v3;
        int.TryParse(contents[0], out value);
        v3.x = value;
        if (contents.Length == 1)
            return v3;
        int.TryParse(contents[1], out value);
        v3.y = value;
        return v3;
    }

    public static Color TransformStringToColor(string t_content)
    {
        // Needs at least four fields. "1,0,0" throws IndexOutOfRangeException. A field that fails
        // to parse becomes 0, so a bad alpha makes the color fully transparent.
        string[] contents = t_content.Split(",");
        Color t_color;
        float.TryParse(contents[0], NumberStyles.Float, CultureInfo.InvariantCulture, out t_color.r);
        float.TryParse(contents[1], NumberStyles.Float, CultureInfo.InvariantCulture, out t_color.g);
        float.TryParse(contents[2], NumberStyles.Float, CultureInfo.InvariantCulture, out t_color.b);
        float.TryParse(contents[3], NumberStyles.Float, CultureInfo.InvariantCulture, out t_color.a);
        return t_color;
    }

    public static string TransformColorToString(Color t_color)
    {
        // Writes the r,g,b,a layout that TransformStringToColor reads back.
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", t_color.r, t_color.g, t_color.b, t_color.a);
    }

    public static int GetTheRandomInt(int t_seed, int t_min, int t_max)
    {
        // A fresh generator is built from the seed on every call, so the same arguments always
        // return the same value. t_max is exclusive, and equal bounds return t_min.
        System.Random t_rander = new System.Random(t_seed);
        return t_rander.Next(t_min, t_max);
    }
}
