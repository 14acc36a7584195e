/*
 * Draws lines, closed outlines, dimension arrows and a rubber-band polyline on a Unity UI canvas
 * by keeping every shape as a run of four-vertex quads in one flat vertex list. Each graphicList
 * entry records where its run starts (vertexIndex), how many vertices it owns (vertexNum), its
 * points, its colour and whether it is drawn. Creation methods append placeholder quads collapsed
 * to a single point. Update methods turn pairs of points into real quads in the shared scratch
 * array t_UiQuadVertices and copy them into place, then call SetVerticesDirty so that
 * OnPopulateMesh replays the stored quads of every drawn entry. InitializedGraphic must run before
 * anything else, because the scratch array and the lists start out null. The snapping helpers read
 * the same stored points to pull a target position onto nearby or axis-aligned vertices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 在UI上进行自定义画线
/// </summary>
public class DrawGraphic : MaskableGraphic
{
    /// <summary> 线的宽度 </summary>
    private float lineWidth = 1.0f;
    /// <summary> 设置的Sprite纹理 </summary>
    public Texture texture;
    /// <summary> 这张纹理的材质 </summary>
    public override Texture mainTexture { get { return texture; } }

    /// <summary> 存放几个图形的数据 </summary>
    public List<VertexQuadInfo> graphicList;
    /// <summary> 存放所有四边形顶点的数据 </summary>
    private List<UIVertex> vertexQuads;

    /// <summary> 用来存放四个顶点的数组 </summary>
    private UIVertex[] t_UiQuadVertices;
    /// <summary> 用来临时存储顶点数据 </summary>
    private UIVertex t_UIVertex;

    /// <summary> 上一点，左点位置 </summary>
    private Vector3 lastleftPoint;
    /// <summary> 上一点，右点位置 </summary>
    private Vector3 lastrightPoint;
    /// <summary> 上一次的值 </summary>
    private Vector3 lastPos;


    /// <summary>
    /// Allocates the scratch quad array and new, empty lists. Calling it again replaces both lists,
    /// so every index handed out earlier stops referring to anything.
    /// </summary>
    public void InitializedGraphic()
    {
        // Enabling the component lets Unity rebuild it and call OnPopulateMesh.
        enabled = true;

        // Holds four slots. Every quad is built here first and then copied into vertexQuads, so
        // all create and update methods share this array and it holds only the most recent quad.
        t_UiQuadVertices = new UIVertex[4];
        // UIVertex is a struct. This one is reused as a template whose position and colour are
        // overwritten before each copy.
        t_UIVertex = new UIVertex();
        /// <summary> 存放几个图形的数据 </summary>
        graphicList = new List<VertexQuadInfo>(8);
        /// <summary> 存放所有四边形顶点的数据 </summary>
        vertexQuads = new List<UIVertex>(200);
    }

    /// <summary>
    /// Swaps in lists owned by the caller, and every method here then changes those lists in place.
    /// Each entry's vertexIndex and vertexNum must already lie inside the given vertex list. The
    /// scratch array is not allocated here, so InitializedGraphic must still have run.
    /// </summary>
    public void SetTheGraphicListAndTheUIVertexs(List<VertexQuadInfo> t_GraphicList, List<UIVertex> t_UIVertexs)
    {
        graphicList = t_GraphicList;
        vertexQuads = t_UIVertexs;
    }


    /// <summary>
    /// 画线核心算法
    /// </summary>
    /// <param name="vh"></param>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Until a list exists there is nothing to draw, and the VertexHelper is left as Unity
        // passed it.
        if (graphicList == null)
        {
            return;
        }
        // The whole mesh is rebuilt from vertexQuads each time, so any SetVerticesDirty call
        // redraws all graphics, not only the changed one.
        vh.Clear();
        for (int i = 0; i < graphicList.Count; i++)
        {
            // Hidden graphics keep their vertices in vertexQuads and are only left out of the
            // mesh. Setting isNeetdraw back to true shows them again without recomputing anything.
            if (graphicList[i].isNeetdraw)
            {
                // vertexNum is a multiple of four, and j walks the graphic's own run one quad at a
                // time. Example: vertexIndex 8 and vertexNum 12 add the quads at vertices 8–11,
                // 12–15 and 16–19.
                for (int j = 0; j < graphicList[i].vertexNum; j += 4)
                {
                    t_UiQuadVertices[0] = vertexQuads[graphicList[i].vertexIndex + j];
                    t_UiQuadVertices[1] = vertexQuads[graphicList[i].vertexIndex + j + 1];
                    t_UiQuadVertices[2] = vertexQuads[graphicList[i].vertexIndex + j + 2];
                    t_UiQuadVertices[3] = vertexQuads[graphicList[i].vertexIndex + j + 3];
                    // UIVertex values are copied into the helper, which is why the one scratch
                    // array can be refilled for the next quad.
                    vh.AddUIVertexQuad(t_UiQuadVertices);
                }
            }
        }
    }

    /// <summary>
    /// Only quads computed after this call use the new width. Existing vertices keep their old
    /// width until their update method runs again.
    /// </summary>
    public void SetTheGraphicLineWidth(float t_width)
    {
        lineWidth = t_width;
    }

    #region Draw Some Fixed Size Graphics

    /// <summary>
    /// 创建一段闭合图形（没有空闲可重用的图形了）
    /// </summary>
    /// <param name="t_Color"></param>
    /// <param name="t_poses"></param>
    /// <returns></returns>
    public int CreateTheNewGraphic_Loop(Color32 t_Color, params Vector3[] t_poses)
    {
        // A closed outline with n points has n segments, the last one joining point n−1 back to
        // point 0, so it needs n×4 vertices. Three points give 12.
        int num_vertex = t_poses.Length * 4;
        int i = 0;

        //先找到空闲的，且顶点个数一致的的线,重用之
        for (int index = 0; index < graphicList.Count; index++)
        {
            VertexQuadInfo t_vertexQuadInfo = graphicList[index];
            // A graphic can be recycled only if it is released (isUseless true) and its vertex run
            // has exactly this size, because its slots in vertexQuads cannot grow or shrink in
            // place.
            if (t_vertexQuadInfo.isUseless && t_vertexQuadInfo.vertexNum == num_vertex)
            {
                // The caller's array is stored by reference. The recycled quads still hold their
                // old geometry until UpdateUIVertexQuad_Loop(index) rebuilds them from these
                // points.
                t_vertexQuadInfo.poses = t_poses;
                t_vertexQuadInfo.isNeetdraw = true;//这一句可不用
                t_vertexQuadInfo.isUseless = false;
                t_vertexQuadInfo.vertexColor = t_Color;
                return index;
            }
        }

        //没有找到
        VertexQuadInfo newItem = new VertexQuadInfo
        {
            poses = t_poses,
            isNeetdraw = true,
            isUseless = false,
            vertexNum = num_vertex,
            vertexIndex = vertexQuads.Count,
            vertexColor = t_Color
        };

        // New graphics start as placeholder quads with all four corners on one point, and
        // UpdateUIVertexQuad_Loop later turns them into visible segments. This loop adds n−1
        // placeholders and the call after it adds the last one, n in total. At least one point is
        // needed, or the final t_poses[i] access throws.
        for (i = 0; i < t_poses.Length - 1; i++)
        {
            //绘制顶点坐标 加入到顶点数组
            GetUIVertexQuad(t_poses[i], t_Color);
            // AddRange copies the current values of the scratch array, so refilling it on the next
            // pass does not change what was already added.
            vertexQuads.AddRange(t_UiQuadVertices);
        }

        //绘制顶点坐标 加入到顶点数组
        GetUIVertexQuad(t_poses[i], t_Color);//最后一个点绘制
        vertexQuads.AddRange(t_UiQuadVertices);

        //记录该线的一些信息
        graphicList.Add(newItem);

        // This position in graphicList is the handle that every update, hide and remove call
        // takes.
        return graphicList.Count - 1;
    }

    /// <summary>
    /// 创建一条没有闭合的的线
    /// </summary>
    /// <param name="t_Color"></param>
    /// <param name="t_poses"></param>
    /// <returns></returns>
    public int CreateTheNewGraphic_UnLoop(Color32 t_Color, params Vector3[] t_poses)
    {
        // An open line through n points has n−1 segments, so 4 points need 12 vertices. There is
        // no segment back to the first point.
        int num_vertex = (t_poses.Length - 1) * 4;
        int i = 0;

        //先找到空闲的，且顶点个数一致的的线,重用之
        for (int index = 0; index < graphicList.Count; index++)
        {
            VertexQuadInfo t_vertexQuadInfo = graphicList[index];
            // The recycling rule is the same as for closed shapes: the graphic must be released
            // and have an equal vertex count. So a released closed outline of n points can be
            // reused by an open line of n+1 points.
            if (t_vertexQuadInfo.isUseless && t_vertexQuadInfo.vertexNum == num_vertex)
            {
                t_vertexQuadInfo.poses = t_poses;
                t_vertexQuadInfo.isNeetdraw = true;//这一句可不用
                t_vertexQuadInfo.isUseless = false;
                t_vertexQuadInfo.vertexColor = t_Color;
                return index;
            }
        }

        //没有找到
        VertexQuadInfo newItem = new VertexQuadInfo
        {
            poses = t_poses,
            isNeetdraw = true,
            isUseless = false,
            vertexNum = num_vertex,
            vertexIndex = vertexQuads.Count,
            vertexColor = t_Color
        };

        // Adds one placeholder quad per segment, anchored at the segment's first point. The last
        // point gets none.
        for (i = 0; i < t_poses.Length - 1; i++)
        {
            //绘制顶点坐标 加入到顶点数组
            GetUIVertexQuad(t_poses[i], t_Color);
            vertexQuads.AddRange(t_UiQuadVertices);
        }

        //记录该线的一些信息
        graphicList.Add(newItem);

        return graphicList.Count - 1;
    }

    /// <summary>
    /// 更新UIVertexQuad
    /// </summary>
    /// <param name="quadIndex"></param>
    /// <param name="isDraw"></param>
    public void UpdateUIVertexQuad(int quadIndex, bool isDraw)
    {
        // Indexes past the end of the list are ignored and nothing is redrawn.
        if (quadIndex < graphicList.Count)
        {
            graphicList[quadIndex].isNeetdraw = isDraw;
            SetVerticesDirty();
        }
    }

    /// <summary>
    /// 更新UIVertexQuad
    /// </summary>
    /// <param name="quadIndex"></param>
    /// <param name="newColor"></param>
    public void UpdateUIVertexQuad(int quadIndex, Color32 newColor)
    {
        // A colour change needs no new geometry. Every vertex in the graphic's run gets the new
        // colour, and vertexColor is stored so that later geometry rebuilds keep it.
        if (quadIndex < graphicList.Count)
        {
            graphicList[quadIndex].vertexColor = newColor;
            VertexQuadInfo t_item = graphicList[quadIndex];
            for (int i = 0; i < t_item.vertexNum; i++)
            {
                // Because UIVertex is a struct, the element is copied out, changed and written
                // back. Changing the copy alone would leave the list untouched.
                t_UIVertex = vertexQuads[t_item.vertexIndex + i];
                t_UIVertex.color = newColor;
                vertexQuads[t_item.vertexIndex + i] = t_UIVertex;
            }
        }
    }

    /// <summary>
    /// 更新UIVertexQuad
    /// </summary>
    /// <param name="quadIndex"></param>
    public bool UpdateUIVertexQuad_Loop(int quadIndex, params Vector3[] t_poses)
    {
        if (quadIndex < graphicList.Count)
        {
            // The new point count must produce exactly the graphic's existing vertex count,
            // because the closed rebuild writes one quad per point into the fixed run. On a
            // mismatch the method returns false and leaves the graphic as it was.
            if ((t_poses.Length * 4) != graphicList[quadIndex].vertexNum)
            {
                return false;
            }

            // Stores the caller's array itself, so any later change the caller makes to it affects
            // snapping and the next rebuild.
            graphicList[quadIndex].poses = t_poses;
            UpdateUIVertexQuad_Loop(quadIndex);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 更新UIVertexQuad
    /// </summary>
    /// <param name="quadIndex"></param>
    public bool UpdateUIVertexQuad_UnLoop(int quadIndex, params Vector3[] t_poses)
    {
        if (quadIndex < graphicList.Count)
        {
            // For an open line, n points must give (n−1)×4 vertices. For a run of 12 vertices,
            // exactly 4 points are accepted.
            if ((t_poses.Length * 4 - 4) != graphicList[quadIndex].vertexNum)
            {
                return false;
            }

            graphicList[quadIndex].poses = t_poses;
            UpdateUIVertexQuad_UnLoop(quadIndex);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 更新UIVertexQuad
    /// </summary>
    /// <param name="quadIndex"></param>
    /// <param name="newColor"></param>
    public bool UpdateUIVertexQuad_Loop(int quadIndex, Color32 newColor, params Vector3[] t_poses)
    {
        if (quadIndex < graphicList.Count)
        {
            if ((t_poses.Length * 4) != graphicList[quadIndex].vertexNum)
            {
                return false;
            }

            // VertexQuadInfo is a class, so t_item is the list's own entry and these assignments
            // change it directly.
            VertexQuadInfo t_item = graphicList[quadIndex];
            t_item.poses = t_poses;
            t_item.vertexColor = newColor;
            // The rebuild reads vertexColor from the entry, so the new colour reaches every quad.
            UpdateUIVertexQuad_Loop(quadIndex);
        }
        return true;
    }

    /// <summary>
    /// 更新UIVertexQuad
    /// </summary>
    /// <param name="quadIndex"></param>
    /// <param name="newColor"></param>
    public bool UpdateUIVertexQuad_UnLoop(int quadIndex, Color32 newColor, params Vector3[] t_poses)
    {
        if (quadIndex < graphicList.Count)
        {
            if (((t_poses.Length - 1) * 4) != graphicList[quadIndex].vertexNum)
            {
                return false;
            }

            VertexQuadInfo t_item = graphicList[quadIndex];
            t_item.poses = t_poses;
            t_item.vertexColor = newColor;
            UpdateUIVertexQuad_UnLoop(quadIndex);
        }
        return true;
    }

    /// <summary>
    /// 更新UIVertexQuad 闭合
    /// </summary>
    /// <param name="quadIndex"></param>
    public void UpdateUIVertexQuad_Loop(int quadIndex)
    {
        // Requires poses.Length×4 to equal vertexNum. Otherwise the writes below run past this
        // graphic into the next graphic's vertices, or past the end of the list.
        VertexQuadInfo t_item = graphicList[quadIndex];

        int i = 0;
        // Quad i joins point i to point i+1 and is written at vertexIndex + i×4. With 3 points,
        // segments 0→1 and 1→2 fill offsets 0 and 4.
        for (i = 0; i < t_item.poses.Length - 1; i++)
        {
            //重新计算更新修改顶点坐标
            GetUIVertexQuad(t_item.poses[i], t_item.poses[i + 1], t_item.vertexColor);
            ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);
        }

        //重新计算更新修改顶点坐标
        GetUIVertexQuad(t_item.poses[i], t_item.poses[0], t_item.vertexColor);//最后一个点绘制
        // After the loop, i is the index of the last point. The closing quad joining it back to
        // point 0 fills the final slot, offset 8 in the 3-point example.
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);

        // This only marks the graphic for rebuilding. Unity calls OnPopulateMesh later, so several
        // updates in one frame cost a single rebuild.
        SetVerticesDirty();
    }

    /// <summary>
    /// 更新UIVertexQuad 不闭合
    /// </summary>
    /// <param name="quadIndex"></param>
    public void UpdateUIVertexQuad_UnLoop(int quadIndex)
    {
        // Rebuilds one quad per consecutive pair of points and adds no closing quad, so it writes
        // poses.Length−1 quads starting at vertexIndex. That count must fit inside the vertices
        // reserved for this graphic.
        VertexQuadInfo t_item = graphicList[quadIndex];

        for (int i = 0; i < t_item.poses.Length - 1; i++)
        {
            //重新计算更新修改顶点坐标
            GetUIVertexQuad(t_item.poses[i], t_item.poses[i + 1], t_item.vertexColor);
            ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);
        }
        SetVerticesDirty();
    }

    #endregion

    #region Get the nearest point

    public bool GetTheNearestPoint(int t_startIndex, ref Vector2 t_TargetPos, float minDis = 20f)
    {
        bool isHavePoint = false;
        // outPoint starts as the target, so the ref argument is overwritten only when some point
        // passes the threshold.
        Vector2 outPoint = t_TargetPos;

        // Searches only graphics from t_startIndex onward, and only those currently drawn.
        for (int i = t_startIndex; i < graphicList.Count; i++)
        {
            VertexQuadInfo t_item = graphicList[i];

            if (t_item.isNeetdraw)
            {
                float t_distance = 0;
                for (int ptsIndex = 0; ptsIndex < t_item.poses.Length; ptsIndex++)
                {
                    // The distance is |dx|+|dy|, not straight-line distance, and z is ignored.
                    t_distance = GetMinDistance_XY(t_item.poses[ptsIndex], t_TargetPos);
                    // minDis shrinks to each accepted distance, so the search ends on the closest
                    // point under the starting threshold. A later point at the same distance does
                    // not replace an earlier one. Example: target (100,100) with threshold 20;
                    // (105,108) scores 13 and is taken, then (110,100) scores 10 and replaces it.
                    if (t_distance < minDis)
                    {
                        minDis = t_distance;
                        outPoint = t_item.poses[ptsIndex];
                        isHavePoint = true;
                    }
                }
            }
        }

        if (isHavePoint)
        {
            // Only the x and y of the stored Vector3 survive the conversion to Vector2.
            t_TargetPos = outPoint;
        }
        return isHavePoint;
    }

    /// <summary>
    /// Runs the same search as the overload above, but passes over every point of graphic
    /// t_skipIndex and uses a default threshold of 10 instead of 20.
    /// </summary>
    public bool GetTheNearestPoint(int t_startIndex, int t_skipIndex, ref Vector2 t_TargetPos, float minDis = 10f)
    {
        bool isHavePoint = false;
        Vector2 outPoint = t_TargetPos;

        for (int i = t_startIndex; i < graphicList.Count; i++)
        {
            if (t_skipIndex == i)
            {
                continue;
            }

            VertexQuadInfo t_item = graphicList[i];

            if (t_item.isNeetdraw)
            {
                float t_distance = 0;
                for (int ptsIndex = 0; ptsIndex < t_item.poses.Length; ptsIndex++)
                {
                    t_distance = GetMinDistance_XY(t_item.poses[ptsIndex], t_TargetPos);
                    if (t_distance < minDis)
                    {
                        minDis = t_distance;
                        outPoint = t_item.poses[ptsIndex];
                        isHavePoint = true;
                    }
                }
            }
        }

        if (isHavePoint)
        {
            t_TargetPos = outPoint;
        }
        return isHavePoint;
    }

    /// <summary>
    /// Returns true when the two points are less than minDis apart in |dx|+|dy|. A distance exactly
    /// equal to minDis counts as not near.
    /// </summary>
    public bool IsTheNearestPoint_XY(Vector3 t_TargetPos, Vector3 t_checkPoint, float minDis = 10f)
    {
        if (GetMinDistance_XY(t_checkPoint, t_TargetPos) < minDis)
        {
            return true;
        }

        return false;
    }
    #endregion

    #region Get the Aligned point

    /// <summary>
    /// Snaps each axis of the target onto the check point when that axis differs by less than
    /// minDis.
    /// </summary>
    public bool IsAlignedPointByXY(ref Vector2 t_TargetPos, Vector2 t_checkPoint, float minDis = 10f)
    {
        bool isHavePoint = false;
        float tempfloat = Mathf.Abs(t_checkPoint.x - t_TargetPos.x);

        if (tempfloat < minDis)
        {
            minDis = tempfloat;
            t_TargetPos.x = t_checkPoint.x;
            isHavePoint = true;
        }

        // minDis may already have shrunk to the x gap, so y snaps only if it is closer still.
        // Example with minDis 10: an x gap of 3 and a y gap of 6 snap only x; with a y gap of 2,
        // both axes snap.
        tempfloat = Mathf.Abs(t_checkPoint.y - t_TargetPos.y);
        if (tempfloat < minDis)
        {
            minDis = tempfloat;
            t_TargetPos.y = t_checkPoint.y;
            isHavePoint = true;
        }

        return isHavePoint;
    }

    /// <summary>
    /// Finds the stored point whose x or y is closest to the target's, within minDis, and snaps
    /// that axis of t_TargetPos. t_AlignedPos receives the point it aligned with.
    /// </summary>
    public bool GetTheAlignedPointByXY(int t_startIndex, ref Vector2 t_TargetPos, ref Vector2 t_AlignedPos, float minDis = 10f)
    {
        Vector2 gap_tempPos;
        // fixed_X holds the best axis gap found so far. The x and y branches share it, so one
        // winner is kept across both axes. fixed_Y holds that winner's gap on the other axis and
        // is used to break near-ties.
        float fixed_X = minDis;
        float fixed_Y = minDis;
        bool isHavePoint = false;
        Vector2 outPoint = t_TargetPos;

        for (int i = t_startIndex; i < graphicList.Count; i++)
        {
            VertexQuadInfo t_item = graphicList[i];
            if (t_item.isNeetdraw)
            {
                for (int ptsIndex = 0; ptsIndex < t_item.poses.Length; ptsIndex++)
                {
                    gap_tempPos.x = Mathf.Abs(t_item.poses[ptsIndex].x - t_TargetPos.x);
                    gap_tempPos.y = Mathf.Abs(t_item.poses[ptsIndex].y - t_TargetPos.y);

                    // A point with a smaller x gap than y gap is a candidate for vertical
                    // alignment and snaps x. Any other point snaps y.
                    if (gap_tempPos.x < gap_tempPos.y)
                    {
                        // A new best must beat the current one by more than 0.5. Example with
                        // minDis 10 and target (100,100): A at (103,150) has gap 3 and wins. B at
                        // (103.3,120) is only 0.3 worse, so the branch below takes it, because its
                        // y distance of 20 is under A's 50.
                        if (gap_tempPos.x - fixed_X < -0.5f)
                        {
                            fixed_X = gap_tempPos.x;
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.x = t_AlignedPos.x;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.y;
                        }
                        else if (gap_tempPos.x - fixed_X < 0.5f && gap_tempPos.y < fixed_Y)
                        {
                            //如果只差0.5个像素点，且目标点比上一个离得更近，则优先选择目标点
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.x = t_AlignedPos.x;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.y;
                        }
                    }
                    else
                    {
                        // The y branch uses a margin of 1 instead of 0.5, both for a clear win and
                        // for a near-tie.
                        if (gap_tempPos.y - fixed_X < -1f)//允许有一定的误差先mark住
                        {
                            fixed_X = gap_tempPos.y;
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.y = t_AlignedPos.y;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.x;
                        }
                        else if (gap_tempPos.y - fixed_X < 1f && gap_tempPos.x < fixed_Y)
                        {
                            //如果只差1个像素点，且目标点比上一个离得更近，则优先选择目标点
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.y = t_AlignedPos.y;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.x;
                        }
                    }
                }
            }
        }
        // Always written back. It is unchanged when nothing qualified. When candidates on both
        // axes win in turn, x may come from one point and y from another, because a later y win
        // does not undo an earlier x snap.
        t_TargetPos = outPoint;
        return isHavePoint;
    }

    /// <summary>
    /// X-only version. Every point from t_startIndex onward is compared by its x gap with the 0.5
    /// margin, and near-ties are broken by y distance. This version does not look at isNeetdraw.
    /// </summary>
    public bool GetTheAlignedPointByX(int t_startIndex, ref Vector2 t_TargetPos, ref Vector2 t_AlignedPos, float minDis = 10f)
    {
        Vector2 gap_tempPos;
        float fixed_X = minDis;
        float fixed_Y = minDis;
        bool isHavePoint = false;
        Vector2 outPoint = t_TargetPos;

        for (int i = t_startIndex; i < graphicList.Count; i++)
        {
            VertexQuadInfo t_item = graphicList[i];
            for (int ptsIndex = 0; ptsIndex < t_item.poses.Length; ptsIndex++)
            {
                gap_tempPos.x = Mathf.Abs(t_item.poses[ptsIndex].x - t_TargetPos.x);
                gap_tempPos.y = Mathf.Abs(t_item.poses[ptsIndex].y - t_TargetPos.y);

                if (gap_tempPos.x - fixed_X < -0.5f)
                {
                    fixed_X = gap_tempPos.x;
                    t_AlignedPos = t_item.poses[ptsIndex];
                    outPoint.x = t_AlignedPos.x;
                    isHavePoint = true;

                    fixed_Y = gap_tempPos.y;
                }
                else if (gap_tempPos.x - fixed_X < 0.5f && gap_tempPos.y < fixed_Y)
                {
                    //如果只差0.5个像素点，且目标点比上一个离得更近，则优先选择目标点
                    t_AlignedPos = t_item.poses[ptsIndex];
                    outPoint.x = t_AlignedPos.x;
                    isHavePoint = true;

                    fixed_Y = gap_tempPos.y;
                }
            }
        }
        t_TargetPos = outPoint;
        return isHavePoint;
    }

    /// <summary>
    /// Y-only version over drawn graphics. It uses the margin of 1 and breaks near-ties by x
    /// distance, and only the y of t_TargetPos can change.
    /// </summary>
    public bool GetTheAlignedPointByY(int t_startIndex, ref Vector2 t_TargetPos, ref Vector2 t_AlignedPos, float minDis = 10f)
    {
        Vector2 gap_tempPos;
        float fixed_X = minDis;
        float fixed_Y = minDis;
        bool isHavePoint = false;
        Vector2 outPoint = t_TargetPos;

        for (int i = t_startIndex; i < graphicList.Count; i++)
        {
            VertexQuadInfo t_item = graphicList[i];
            if (t_item.isNeetdraw)
            {
                for (int ptsIndex = 0; ptsIndex < t_item.poses.Length; ptsIndex++)
                {
                    gap_tempPos.x = Mathf.Abs(t_item.poses[ptsIndex].x - t_TargetPos.x);
                    gap_tempPos.y = Mathf.Abs(t_item.poses[ptsIndex].y - t_TargetPos.y);

                    if (gap_tempPos.y - fixed_X < -1f)//允许有一定的误差先mark住
                    {
                        fixed_X = gap_tempPos.y;
                        t_AlignedPos = t_item.poses[ptsIndex];
                        outPoint.y = t_AlignedPos.y;
                        isHavePoint = true;

                        fixed_Y = gap_tempPos.x;
                    }
                    else if (gap_tempPos.y - fixed_X < 1f && gap_tempPos.x < fixed_Y)
                    {
                        //如果只差1个像素点，且目标点比上一个离得更近，则优先选择目标点
                        t_AlignedPos = t_item.poses[ptsIndex];
                        outPoint.y = t_AlignedPos.y;
                        isHavePoint = true;

                        fixed_Y = gap_tempPos.x;
                    }
                }
            }
        }
        t_TargetPos = outPoint;
        return isHavePoint;
    }

    /// <summary>
    /// Skips only one point, point t_skipPointIndex of graphic t_skipIndex. The other points of
    /// that graphic are still candidates.
    /// </summary>
    public bool GetTheAlignedPointByXY(int t_startIndex, int t_skipIndex, int t_skipPointIndex, ref Vector2 t_TargetPos, ref Vector2 t_AlignedPos, float minDis = 10f)
    {
        Vector2 gap_tempPos;
        float fixed_X = minDis;
        float fixed_Y = minDis;
        bool isHavePoint = false;
        Vector2 outPoint = t_TargetPos;

        for (int i = t_startIndex; i < graphicList.Count; i++)
        {
            VertexQuadInfo t_item = graphicList[i];
            if (t_item.isNeetdraw)
            {
                for (int ptsIndex = 0; ptsIndex < t_item.poses.Length; ptsIndex++)
                {
                    if (t_skipIndex == i && ptsIndex == t_skipPointIndex)
                    {
                        continue;
                    }

                    gap_tempPos.x = Mathf.Abs(t_item.poses[ptsIndex].x - t_TargetPos.x);
                    gap_tempPos.y = Mathf.Abs(t_item.poses[ptsIndex].y - t_TargetPos.y);

                    if (gap_tempPos.x < gap_tempPos.y)
                    {
                        if (gap_tempPos.x - fixed_X < -0.5f)
                        {
                            fixed_X = gap_tempPos.x;
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.x = t_AlignedPos.x;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.y;
                        }
                        else if (gap_tempPos.x - fixed_X < 0.5f && gap_tempPos.y < fixed_Y)
                        {
                            //如果只差0.5个像素点，且目标点比上一个离得更近，则优先选择目标点
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.x = t_AlignedPos.x;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.y;
                        }
                    }
                    else
                    {
                        if (gap_tempPos.y - fixed_X < -1f)//允许有一定的误差先mark住
                        {
                            fixed_X = gap_tempPos.y;
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.y = t_AlignedPos.y;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.x;
                        }
                        else if (gap_tempPos.y - fixed_X < 1f && gap_tempPos.x < fixed_Y)
                        {
                            //如果只差1个像素点，且目标点比上一个离得更近，则优先选择目标点
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.y = t_AlignedPos.y;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.x;
                        }
                    }
                }
            }
        }
        t_TargetPos = outPoint;
        return isHavePoint;
    }

    /// <summary>
    /// XY search that passes over every point of graphic t_skipIndex.
    /// </summary>
    public bool GetTheAlignedPointByXY(int t_startIndex, int t_skipIndex, ref Vector2 t_TargetPos, ref Vector2 t_AlignedPos, float minDis = 10f)
    {
        Vector2 gap_tempPos;
        float fixed_X = minDis;
        float fixed_Y = minDis;
        bool isHavePoint = false;
        Vector2 outPoint = t_TargetPos;

        for (int i = t_startIndex; i < graphicList.Count; i++)
        {
            if (t_skipIndex == i)
            {
                continue;
            }

            VertexQuadInfo t_item = graphicList[i];
            if (t_item.isNeetdraw)
            {
                for (int ptsIndex = 0; ptsIndex < t_item.poses.Length; ptsIndex++)
                {
                    gap_tempPos.x = Mathf.Abs(t_item.poses[ptsIndex].x - t_TargetPos.x);
                    gap_tempPos.y = Mathf.Abs(t_item.poses[ptsIndex].y - t_TargetPos.y);

                    if (gap_tempPos.x < gap_tempPos.y)
                    {
                        if (gap_tempPos.x - fixed_X < -0.5f)
                        {
                            fixed_X = gap_tempPos.x;
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.x = t_AlignedPos.x;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.y;
                        }
                        else if (gap_tempPos.x - fixed_X < 0.5f && gap_tempPos.y < fixed_Y)
                        {
                            //如果只差0.5个像素点，且目标点比上一个离得更近，则优先选择目标点
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.x = t_AlignedPos.x;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.y;
                        }
                    }
                    else
                    {
                        if (gap_tempPos.y - fixed_X < -1f)//允许有一定的误差先mark住
                        {
                            fixed_X = gap_tempPos.y;
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.y = t_AlignedPos.y;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.x;
                        }
                        else if (gap_tempPos.y - fixed_X < 1f && gap_tempPos.x < fixed_Y)
                        {
                            //如果只差1个像素点，且目标点比上一个离得更近，则优先选择目标点
                            t_AlignedPos = t_item.poses[ptsIndex];
                            outPoint.y = t_AlignedPos.y;
                            isHavePoint = true;

                            fixed_Y = gap_tempPos.x;
                        }
                    }
                }
            }
        }
        t_TargetPos = outPoint;
        return isHavePoint;
    }

    /// <summary>
    /// X-only search over drawn graphics that passes over graphic t_skipIndex.
    /// </summary>
    public bool GetTheAlignedPointByX(int t_startIndex, int t_skipIndex, ref Vector2 t_TargetPos, ref Vector2 t_AlignedPos, float minDis = 10f)
    {
        Vector2 gap_tempPos;
        float fixed_X = minDis;
        float fixed_Y = minDis;
        bool isHavePoint = false;
        Vector2 outPoint = t_TargetPos;

        for (int i = t_startIndex; i < graphicList.Count; i++)
        {
            if (t_skipIndex == i)
            {
                continue;
            }

            VertexQuadInfo t_item = graphicList[i];
            if (t_item.isNeetdraw)
            {
                for (int ptsIndex = 0; ptsIndex < t_item.poses.Length; ptsIndex++)
                {
                    gap_tempPos.x = Mathf.Abs(t_item.poses[ptsIndex].x - t_TargetPos.x);
                    gap_tempPos.y = Mathf.Abs(t_item.poses[ptsIndex].y - t_TargetPos.y);

                    if (gap_tempPos.x - fixed_X < -0.5f)
                    {
                        fixed_X = gap_tempPos.x;
                        t_AlignedPos = t_item.poses[ptsIndex];
                        outPoint.x = t_AlignedPos.x;
                        isHavePoint = true;

                        fixed_Y = gap_tempPos.y;
                    }
                    else if (gap_tempPos.x - fixed_X < 0.5f && gap_tempPos.y < fixed_Y)
                    {
                        //如果只差0.5个像素点，且目标点比上一个离得更近，则优先选择目标点
                        t_AlignedPos = t_item.poses[ptsIndex];
                        outPoint.x = t_AlignedPos.x;
                        isHavePoint = true;

                        fixed_Y = gap_tempPos.y;
                    }
                }
            }

        }
        t_TargetPos = outPoint;
        return isHavePoint;
    }

    /// <summary>
    /// Y-only search over drawn graphics that passes over graphic t_skipIndex.
    /// </summary>
    public bool GetTheAlignedPointByY(int t_startIndex, int t_skipIndex, ref Vector2 t_TargetPos, ref Vector2 t_AlignedPos, float minDis = 10f)
    {
        Vector2 gap_tempPos;
        float fixed_X = minDis;
        float fixed_Y = minDis;
        bool isHavePoint = false;
        Vector2 outPoint = t_TargetPos;

        for (int i = t_startIndex; i < graphicList.Count; i++)
        {
            if (t_skipIndex == i)
            {
                continue;
            }

            VertexQuadInfo t_item = graphicList[i];
            if (t_item.isNeetdraw)
            {
                for (int ptsIndex = 0; ptsIndex < t_item.poses.Length; ptsIndex++)
                {
                    gap_tempPos.x = Mathf.Abs(t_item.poses[ptsIndex].x - t_TargetPos.x);
                    gap_tempPos.y = Mathf.Abs(t_item.poses[ptsIndex].y - t_TargetPos.y);

                    if (gap_tempPos.y - fixed_X < -1f)//允许有一定的误差先mark住
                    {
                        fixed_X = gap_tempPos.y;
                        t_AlignedPos = t_item.poses[ptsIndex];
                        outPoint.y = t_AlignedPos.y;
                        isHavePoint = true;

                        fixed_Y = gap_tempPos.x;
                    }
                    else if (gap_tempPos.y - fixed_X < 1f && gap_tempPos.x < fixed_Y)
                    {
                        //如果只差1个像素点，且目标点比上一个离得更近，则优先选择目标点
                        t_AlignedPos = t_item.poses[ptsIndex];
                        outPoint.y = t_AlignedPos.y;
                        isHavePoint = true;

                        fixed_Y = gap_tempPos.x;
                    }
                }
            }
        }
        t_TargetPos = outPoint;
        return isHavePoint;
    }

    #endregion

    #region Create the Arrow graphic

    /// <summary>
    /// 创建一段箭头图形
    /// </summary>
    /// <param name="t_newColor"></param>
    /// <param name="t_startPos"></param>
    /// <returns></returns>
    public int CreateTheNewGraphic_LengthArrow(Color32 t_newColor, Vector3 t_startPos)
    {
        // Eight quads make up the arrow: two extension lines, two dimension-line halves and four
        // arrowhead strokes, in the layout the private UpdateUIVertexQuad_LengthArrow writes. This
        // count and that layout must change together.
        int num_vertex = 32;//对应方法 UpdateUIVertexQuad_LengthArrow

        //先找到空闲的，且顶点个数一致的的线,重用之
        for (int index = 0; index < graphicList.Count; index++)
        {
            VertexQuadInfo t_vertexQuadInfo = graphicList[index];
            // Recycling matches on vertex count alone, and the reused entry's existing poses array
            // then has its first two entries overwritten.
            if (t_vertexQuadInfo.isUseless && t_vertexQuadInfo.vertexNum == num_vertex)
            {
                t_vertexQuadInfo.poses[0] = t_startPos;
                t_vertexQuadInfo.poses[1] = t_startPos;
                t_vertexQuadInfo.isNeetdraw = true;//这一句可不用
                t_vertexQuadInfo.isUseless = false;
                t_vertexQuadInfo.vertexColor = t_newColor;
                return index;
            }
        }

        //没有找到
        Vector3[] t_poses = new Vector3[] {
            t_startPos, t_startPos
        };

        //保存到数组里　　　
        VertexQuadInfo newItem = new VertexQuadInfo
        {
            poses = t_poses,
            isNeetdraw = true,
            isUseless = false,
            vertexNum = num_vertex,
            vertexIndex = vertexQuads.Count,
            vertexColor = t_newColor
        };

        //先创建8个顶点坐标 加入到顶点数组
        GetUIVertexQuad(t_startPos, t_newColor);
        // Eight placeholder quads at the start point reserve the 32 vertices. They stay invisible
        // until the update positions them.
        vertexQuads.AddRange(t_UiQuadVertices);

        GetUIVertexQuad(t_startPos, t_newColor);
        vertexQuads.AddRange(t_UiQuadVertices);

        GetUIVertexQuad(t_startPos, t_newColor);
        vertexQuads.AddRange(t_UiQuadVertices);

        GetUIVertexQuad(t_startPos, t_newColor);
        vertexQuads.AddRange(t_UiQuadVertices);

        GetUIVertexQuad(t_startPos, t_newColor);
        vertexQuads.AddRange(t_UiQuadVertices);

        GetUIVertexQuad(t_startPos, t_newColor);
        vertexQuads.AddRange(t_UiQuadVertices);

        GetUIVertexQuad(t_startPos, t_newColor);
        vertexQuads.AddRange(t_UiQuadVertices);

        GetUIVertexQuad(t_startPos, t_newColor);
        vertexQuads.AddRange(t_UiQuadVertices);

        //记录该线的一些信息
        graphicList.Add(newItem);

        return graphicList.Count - 1;
    }

    /// <summary>
    /// 更新箭头图形
    /// </summary>
    public void UpdateUIVertexQuad_LengthArrow(int quadIndex, float t_screenToWorld, TextMeshProUGUI t_text, Vector3 t_startPos, Vector3 t_overPos, int t_reverse)
    {
        //剪头方向   
        Vector3 t_s2oN = t_overPos - t_startPos;
        // Points closer than 0.1 leave the arrow, its text and its stored points untouched. This
        // also keeps the division below away from zero.
        float d = t_s2oN.magnitude;
        if (d < 0.1f)
        {
            return;
        }

        t_s2oN = t_s2oN / d;
        // Crossing the unit direction with the forward axis gives the perpendicular in the XY
        // plane. t_reverse scales it, so −1 puts the dimension line on the other side.
        Vector3 t_cross = Vector3.Cross(t_s2oN, Vector3.forward) * t_reverse;//反向

        //显示中心点
        Vector3 t_centerPos_Start = t_cross * 10 + t_startPos;
        // The dimension line runs parallel to the measured segment, offset 10 units along the
        // perpendicular.
        Vector3 t_centerPos_Over = t_cross * 10 + t_overPos;

        //设置文本
        Vector3 t_centerPos = (t_centerPos_Start + t_centerPos_Over) * 0.5f;
        // The label is converted to millimetres. With d = 200 and t_screenToWorld = 0.0005 it
        // reads 200 × 0.0005 × 1000 = 100 and is shown as 100mm.
        d = d * t_screenToWorld * 1000f;//转化为该距离
        d = Mathf.RoundToInt(d);
        t_text.text = d.ToString() + "mm";
        // The width is fitted to the new text first, because preferredWidth is read again below to
        // size the gap.
        t_text.rectTransform.sizeDelta = new Vector2(t_text.preferredWidth, t_text.rectTransform.sizeDelta.y);
        t_text.rectTransform.anchoredPosition = t_centerPos;
        //和t_cross同方向
        if (t_cross.y < -0.5f)
        {
            // The text's up follows the perpendicular, except when that perpendicular has a y
            // below −0.5; then it is flipped, so the label's up never points mostly downward.
            t_text.rectTransform.up = -t_cross;
        }
        else
        {
            t_text.rectTransform.up = t_cross;
        }

        //限制的文本长度
        float t_textLength = t_text.preferredWidth * 0.5f + 2;

        // Half the label width plus 2 units is left free on each side of the centre, so the
        // dimension line stops short of the text.
        UpdateUIVertexQuad_LengthArrow(quadIndex, t_s2oN, t_cross, t_centerPos_Start, t_centerPos_Over,
             t_centerPos, t_startPos, t_overPos, t_textLength);
    }

    /// <summary>
    /// Writes the eight arrow quads into slots 0–7 of the graphic's run, in the order created by
    /// CreateTheNewGraphic_LengthArrow. It also stores the endpoints in poses[0] and poses[1], so
    /// the snapping searches can find them.
    /// </summary>
    private void UpdateUIVertexQuad_LengthArrow(int quadIndex, Vector3 t_s2oN, Vector3 t_cross, Vector3 t_centerPos_Start, Vector3 t_centerPos_Over,
        Vector3 t_centerPos, Vector3 t_startPos, Vector3 t_overPos, float t_textLength)
    {
        int i = 0;
        VertexQuadInfo t_item = graphicList[quadIndex];
        t_item.poses[0] = t_startPos;
        t_item.poses[1] = t_overPos;
        // The arrow is drawn after this call even if it had been hidden.
        t_item.isNeetdraw = true;

        // Slot 0 is the extension line from the start point, 20 units along the perpendicular, so
        // it crosses the dimension line, which sits at 10.
        GetUIVertexQuad(t_startPos, t_cross * 20f + t_startPos, t_item.vertexColor);
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);
        i++;//1

        // Slots 1 and 2 are arrowhead strokes from the offset start, 45° to either side of the
        // measured direction. Each is (dir ± perpendicular) × 5, about 7.07 units long before
        // GetUIVertexQuad lengthens it.
        GetUIVertexQuad(t_centerPos_Start, (t_cross + t_s2oN) * 5f + t_centerPos_Start, t_item.vertexColor);
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);
        i++;//2

        GetUIVertexQuad(t_centerPos_Start, (t_s2oN - t_cross) * 5f + t_centerPos_Start, t_item.vertexColor);
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);
        i++;//3

        // Slot 3 is the dimension line from the offset start to half a label width (plus 2) before
        // the centre, leaving a gap for the text.
        GetUIVertexQuad(t_centerPos_Start, t_centerPos - t_s2oN * t_textLength, t_item.vertexColor);
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);
        i++;//4

        // Slot 4 is the matching half, from the offset end back to just past the label.
        GetUIVertexQuad(t_centerPos_Over, t_centerPos + t_s2oN * t_textLength, t_item.vertexColor);
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);
        i++;//5

        // Slot 5 is the extension line at the end point.
        GetUIVertexQuad(t_overPos, t_cross * 20 + t_overPos, t_item.vertexColor);
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);
        i++;//6

        // Slots 6 and 7 are the arrowhead at the end, mirrored so that its strokes lean back
        // toward the start.
        GetUIVertexQuad(t_centerPos_Over, (t_cross - t_s2oN) * 5 + t_centerPos_Over, t_item.vertexColor);
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);
        i++;//7

        GetUIVertexQuad(t_centerPos_Over, (-t_s2oN - t_cross) * 5 + t_centerPos_Over, t_item.vertexColor);
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_item.vertexIndex + i * 4, 4);

        SetVerticesDirty();
    }

    #endregion

    #region move on the screen  可变大小数组

    /// <summary>
    /// Starts a polyline that is built point by point. The AddTheNewPointTOVariableArray family
    /// always edits the last graphic in the list, and it must stay last because its new quads are
    /// appended to the end of vertexQuads.
    /// </summary>
    public int CreateTheNewGraphic_VariableArray(Color32 t_Color, params Vector3[] t_poses)
    {
        // n points give (n−1)×4 vertices. poses has a fixed 10 slots, so at most 11 points may be
        // passed, and the last point passed is not copied.
        int num_vertex = (t_poses.Length - 1) * 4;
        int i = 0;

        VertexQuadInfo newItem = new VertexQuadInfo
        {
            poses = new Vector3[10],
            isNeetdraw = true,
            isUseless = false,
            vertexNum = num_vertex,
            vertexIndex = vertexQuads.Count,
            vertexColor = t_Color
        };

        for (i = 0; i < t_poses.Length - 1; i++)
        {
            newItem.poses[i] = t_poses[i];
            //绘制顶点坐标 加入到顶点数组
            GetUIVertexQuad(t_poses[i], t_Color);
            vertexQuads.AddRange(t_UiQuadVertices);
        }

        // Unused slots are padded with the first point.
        for (; i < 10; i++)
        {
            newItem.poses[i] = t_poses[0];
        }

        //记录该线的一些信息
        graphicList.Add(newItem);

        return graphicList.Count - 1;
    }

    public bool AddTheNewPointTOVariableArray(Vector3 t_newPoint)
    {
        VertexQuadInfo t_vertexQuadInfo = graphicList[graphicList.Count - 1];
        // Counts the points in use, which is segments plus one. Example: vertexNum 8 means 2 quads
        // and 3 points, the last being the moving end.
        int t_VertexNum = t_vertexQuadInfo.vertexNum / 4 + 1;
        // A new point within |dx|+|dy| < 3 of the first point closes the shape.
        int t_index_init = 0;

        //先判断是否已经放置下该点
        if (IsTheNearestPoint_XY(t_vertexQuadInfo.poses[t_index_init], t_newPoint, 3))
        {
            //完成绘画，则减去最后一个点
            GetUIVertexQuad(t_vertexQuadInfo.poses[t_VertexNum - 2], t_vertexQuadInfo.poses[0], t_vertexQuadInfo.vertexColor);
            // Closing appends a quad from the last committed point back to point 0. The resize
            // below drops the moving end, leaving exactly the committed points.
            vertexQuads.AddRange(t_UiQuadVertices);//渲染最后一个顶点

            //这个控制着显示的个数
            Array.Resize(ref t_vertexQuadInfo.poses, t_VertexNum - 1);

            SetVerticesDirty();
            // true tells the caller the shape is finished.
            return true;
        }

        // When every slot holds a point in use, the array grows by three. The new point goes into
        // the first new slot, and the other two are padded with point 0.
        if (t_VertexNum == t_vertexQuadInfo.poses.Length)
        {
            Array.Resize(ref t_vertexQuadInfo.poses, t_VertexNum + 3);
            t_vertexQuadInfo.poses[t_VertexNum] = t_newPoint;
            t_vertexQuadInfo.poses[t_VertexNum + 1] = t_vertexQuadInfo.poses[0];
            t_vertexQuadInfo.poses[t_VertexNum + 2] = t_vertexQuadInfo.poses[0];
        }
        else
        {
            // Otherwise the moving end at count−1 becomes the new committed point, and the next
            // slot becomes the new moving end, both starting at the new point. Example: points p0,
            // p1 (vertexNum 4) and new point q give p0, q, q.
            t_vertexQuadInfo.poses[t_VertexNum - 1] = t_newPoint;
            t_vertexQuadInfo.poses[t_VertexNum] = t_newPoint;
        }

        //重新计算更新修改顶点坐标
        GetUIVertexQuad(t_vertexQuadInfo.poses[t_VertexNum - 2], t_vertexQuadInfo.poses[t_VertexNum - 1], t_vertexQuadInfo.vertexColor);
        // The last existing quad is rebuilt to end at the newly committed point. In the example
        // this is p0→q at offset vertexNum−4 = 0. A placeholder quad at that point is then
        // appended for the next segment.
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_vertexQuadInfo.vertexIndex + t_vertexQuadInfo.vertexNum - 4, 4);

        //并渲染新顶点
        GetUIVertexQuad(t_vertexQuadInfo.poses[t_VertexNum - 1], t_vertexQuadInfo.vertexColor);
        vertexQuads.AddRange(t_UiQuadVertices);

        // vertexNum grows by four so that the appended quad belongs to this graphic, and the point
        // count rises by one.
        t_vertexQuadInfo.vertexNum += 4;

        return false;
    }

    /// <summary>
    /// Moves the open end of the newest polyline and rebuilds only its last quad. Example: with
    /// vertexNum 8, poses[2] moves and the quad at offset 4 runs from poses[1] to it.
    /// </summary>
    public void UpdateTheNewPointTOVariableArray_LastPoint(Vector3 t_newPoint)
    {
        VertexQuadInfo t_vertexQuadInfo = graphicList[graphicList.Count - 1];
        int t_VertexNum = t_vertexQuadInfo.vertexNum / 4 + 1;

        t_vertexQuadInfo.poses[t_VertexNum - 1] = t_newPoint;

        //重新计算更新修改顶点坐标
        GetUIVertexQuad(t_vertexQuadInfo.poses[t_VertexNum - 2], t_vertexQuadInfo.poses[t_VertexNum - 1], t_vertexQuadInfo.vertexColor);
        ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_vertexQuadInfo.vertexIndex + t_vertexQuadInfo.vertexNum - 4, 4);

        SetVerticesDirty();
    }

    public void UpdateTheNewPointTOVariableArray_AllPoint(params Vector3[] t_newPoints)
    {
        VertexQuadInfo t_vertexQuadInfo = graphicList[graphicList.Count - 1];
        int i = 0;
        // With the same length, the caller's array replaces poses and every segment is rebuilt as
        // a closed outline, the last quad joining back to point 0. This needs vertexNum to cover
        // Length quads.
        if (t_newPoints.Length == t_vertexQuadInfo.poses.Length)
        {
            t_vertexQuadInfo.poses = t_newPoints;
            for (; i < t_newPoints.Length - 1; i++)
            {
                GetUIVertexQuad(t_vertexQuadInfo.poses[i], t_vertexQuadInfo.poses[i + 1], t_vertexQuadInfo.vertexColor);
                ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_vertexQuadInfo.vertexIndex + i * 4, 4);
            }
            //重新计算更新修改顶点坐标
            GetUIVertexQuad(t_vertexQuadInfo.poses[i], t_vertexQuadInfo.poses[0], t_vertexQuadInfo.vertexColor);//最后一个点绘制
            ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_vertexQuadInfo.vertexIndex + i * 4, 4);
        }
        else
        {
            // With a different length, the points are copied in, the open segments between them
            // are rebuilt, and the remaining slots are padded with the first point. t_newPoints
            // must not be longer than poses.
            for (; i < t_newPoints.Length - 1; i++)
            {
                t_vertexQuadInfo.poses[i] = t_newPoints[i];

                //重新计算更新修改顶点坐标
                GetUIVertexQuad(t_newPoints[i], t_newPoints[i + 1], t_vertexQuadInfo.vertexColor);
                ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_vertexQuadInfo.vertexIndex + i * 4, 4);
            }
            t_vertexQuadInfo.poses[i] = t_newPoints[i];
            i++;
            for (; i < t_vertexQuadInfo.poses.Length; i++)
            {
                t_vertexQuadInfo.poses[i] = t_newPoints[0];
            }
        }
    }

    /// <summary>
    /// Rebuilds the first endIndex segments from the stored points. poses must hold at least
    /// endIndex+1 points.
    /// </summary>
    public void UpdateTheNewPointTOVariableArray_AllPoint(int endIndex)
    {
        VertexQuadInfo t_vertexQuadInfo = graphicList[graphicList.Count - 1];
        for (int i = 0; i < endIndex; i++)
        {
            //重新计算更新修改顶点坐标
            GetUIVertexQuad(t_vertexQuadInfo.poses[i], t_vertexQuadInfo.poses[i + 1], t_vertexQuadInfo.vertexColor);
            ReplaceVerticesToVertexQuads(t_UiQuadVertices, t_vertexQuadInfo.vertexIndex + i * 4, 4);
        }
    }

    /// <summary>
    /// Removes the most recently added graphic.
    /// </summary>
    public void RemoveTheGraphic()
    {
        int t_graphicIndex = graphicList.Count - 1;
        RemoveTheGraphic(t_graphicIndex);
    }

    public void RemoveTheGraphic(int t_graphicIndex)
    {
        // The entry is read before removal so its vertex range is still known after RemoveAt.
        // Every index handed out for a later graphic drops by one afterwards.
        VertexQuadInfo t_item = graphicList[t_graphicIndex];
        // Vertices of every later graphic shift down by vertexNum, so their vertexIndex values
        // are moved down to match.
        vertexQuads.RemoveRange(t_item.vertexIndex, t_item.vertexNum);
        graphicList.RemoveAt(t_graphicIndex);
        for (int i = t_graphicIndex; i < graphicList.Count; i++)
        {
            graphicList[i].vertexIndex -= t_item.vertexNum;
        }
        SetVerticesDirty();
    }

    /// <summary>
    /// Empties both lists in place. Lists passed in through SetTheGraphicListAndTheUIVertexs are
    /// therefore emptied for their owner too.
    /// </summary>
    public void RemoveAllGraphics()
    {
        vertexQuads.Clear();
        graphicList.Clear();
        SetVerticesDirty();
    }

    #endregion

    #region rubber band graphic

    /// <summary>
    /// Keeps exactly one rubber-band polyline in slot 0 and always returns 0. The first call
    /// reserves 10 placeholder quads (40 vertices) and an 11-slot poses array, enough for 11 points
    /// and 10 segments. Later calls reuse that entry and change only vertexNum, colour and points.
    /// vertexNum = (n−1)×4 limits drawing to the segments in use; for example, 4 points draw 3
    /// quads, vertices 0–11.
    /// </summary>
    public int CreateTheNewGraphic_UnLoopVariableArray(Color32 t_Color, params Vector3[] t_poses)
    {
        int num_vertex = (t_poses.Length - 1) * 4;
        int i = 0;
        VertexQuadInfo t_vertexQuadInfo = null;

        // vertexIndex 0 assumes vertexQuads is empty whenever graphicList is.
        if (graphicList.Count == 0)
        {
            t_vertexQuadInfo = new VertexQuadInfo
            {
                poses = new Vector3[11],
                isNeetdraw = true,
                isUseless = false,
                vertexNum = num_vertex,
                vertexIndex = 0,
                vertexColor = t_Color
            };

            for (; i < 10; i++)
            {
                //绘制顶点坐标 加入到顶点数组
                GetUIVertexQuad(t_poses[0], t_Color);
                vertexQuads.AddRange(t_UiQuadVertices);
            }

            //记录该线的一些信息
            graphicList.Add(t_vertexQuadInfo);
        }
        else
        {
            //如果是橡皮筋图形，则就一个图形，不用管了
            t_vertexQuadInfo = graphicList[0];
            t_vertexQuadInfo.isNeetdraw = true;
            t_vertexQuadInfo.isUseless = false;//这一句可不用
            t_vertexQuadInfo.vertexNum = num_vertex;
            t_vertexQuadInfo.vertexColor = t_Color;
        }

        // Slots beyond the points passed keep their earlier values. More than 11 points throws.
        for (i = 0; i < t_poses.Length; i++)
        {
            t_vertexQuadInfo.poses[i] = t_poses[i];
        }

        return 0;
    }

    /// <summary>
    /// Sets the drawn length from the new point count, copies the points in and rebuilds.
    /// UpdateUIVertexQuad_UnLoop rebuilds all 10 reserved segments, including those through
    /// leftover points, but OnPopulateMesh draws only the first vertexNum vertices.
    /// </summary>
    public bool UpdateUIVertexQuad_UnLoopVariableArray(int quadIndex, params Vector3[] t_poses)
    {
        if (quadIndex < graphicList.Count)
        {
            VertexQuadInfo t_item = graphicList[quadIndex];
            t_item.vertexNum = t_poses.Length * 4 - 4;

            int i = 0;
            for (i = 0; i < t_poses.Length; i++)
            {
                t_item.poses[i] = t_poses[i];
            }

            UpdateUIVertexQuad_UnLoop(quadIndex);
            return true;
        }
        return false;
    }

    #endregion

    #region Common

    /// <summary>
    /// 计算线的顶点数据（必须使用按顺时针或逆时针顺序进行设定）
    /// </summary>
    /// <param name="vertPos1"></param>
    /// <param name="vertPos2"></param>
    /// <param name="vertColor"></param>
    private void GetUIVertexQuad(Vector3 vertPos1, Vector3 vertPos2, Color32 vertColor)
    {
        // When both points coincide, normalized gives the zero vector and the quad collapses to a
        // single point.
        Vector3 t_normalize = (vertPos2 - vertPos1).normalized;
        // Both ends are moved forward along the segment by lineWidth.
        vertPos1 = vertPos1 + t_normalize * lineWidth;
        vertPos2 = vertPos2 + t_normalize * lineWidth;

        //求该向量的垂直方向的向量
        t_normalize = Vector3.Cross(t_normalize, Vector3.forward);
        // Crossing with the forward axis turns the direction 90° in the XY plane. Scaled by
        // lineWidth, it offsets each side, so the stroke is 2 × lineWidth wide. Example:
        // (0,0)→(10,0) with lineWidth 1 gives corners (1,−1), (1,1), (11,1), (11,−1).
        t_normalize *= lineWidth;
        t_UIVertex.position = vertPos1 + t_normalize;
        t_UIVertex.color = vertColor;
        // The corners go start+offset, start−offset, end−offset, end+offset, one consistent
        // winding around the quad that AddUIVertexQuad splits into two triangles.
        t_UiQuadVertices[0] = t_UIVertex;

        t_UIVertex.position = vertPos1 - t_normalize;
        t_UiQuadVertices[1] = t_UIVertex;

        t_UIVertex.position = vertPos2 - t_normalize;
        t_UiQuadVertices[2] = t_UIVertex;

        t_UIVertex.position = vertPos2 + t_normalize;
        t_UiQuadVertices[3] = t_UIVertex;
    }

    /// <summary>
    /// 获得一段单独的四边形
    /// </summary>
    /// <param name="vertPos"></param>
    /// <param name="vertColor"></param>
    private void GetUIVertexQuad(Vector3 vertPos, Color32 vertColor)
    {
        // All four corners sit on one point, a zero-area placeholder that reserves four vertex
        // slots and draws nothing.
        t_UIVertex.position = vertPos;
        t_UIVertex.color = vertColor;
        t_UiQuadVertices[0] = t_UIVertex;
        t_UIVertex.position = vertPos;
        t_UiQuadVertices[1] = t_UIVertex;
        t_UIVertex.position = vertPos;
        t_UiQuadVertices[2] = t_UIVertex;
        t_UIVertex.position = vertPos;
        t_UiQuadVertices[3] = t_UIVertex;
    }

    /// <summary>
    /// 从起始位置开始替换numberVertex个
    /// </summary>
    /// <param name="source"></param>
    /// <param name="startIndex"></param>
    /// <param name="replaceNum"></param>
    private void ReplaceVerticesToVertexQuads(UIVertex[] source, int startIndex, int replaceNum)
    {
        // Overwrites in place. The target range must already exist in vertexQuads, because the
        // list indexer does not add elements.
        for (int i = 0; i < replaceNum; i++)
        {
            vertexQuads[startIndex + i] = source[i];
        }
    }


    /// <summary>
    /// 获得离指定位置最近的点(不对轴向X或者Y)
    /// </summary>
    /// <param name="pos1"></param>
    /// <param name="pos2"></param>
    private float GetMinDistance_XY(Vector3 pos1, Vector3 pos2)
    {
        // Manhattan distance in x and y: (0,0) to (3,4) gives 7, not 5.
        return Mathf.Abs(pos1.x - pos2.x) + Mathf.Abs(pos1.y - pos2.y);
    }

    /// <summary>
    /// 获得离指定位置最近的点(不对轴向X或者Y)
    /// </summary>
    /// <param name="pos1"></param>
    /// <param name="pos2"></param>
    private float GetMinDistance_XY(Vector3 pos1, Vector2 pos2)
    {
        // The same measure for a Vector2 second argument.
        return Mathf.Abs(pos1.x - pos2.x) + Mathf.Abs(pos1.y - pos2.y);
    }
    #endregion

    /// <summary>
    /// 保存绘制图形的信息
    /// </summary>
    public class VertexQuadInfo
    {
        /// <summary> 记录几个点,来源于外部graphs </summary>
        public Vector3[] poses;
        /// <summary> 是否需要绘制 true则绘画 </summary>
        public bool isNeetdraw;
        /// <summary> 当前线是否正在使用当中,如果false是正在使用。可以用于重用线段图形 </summary>
        public bool isUseless;
        /// <summary> 绘制这个线起始的顶点序号.以所有顶点总索引为准 </summary>
        public int vertexIndex;
        /// <summary> vertexQuadLine中顶点序列的个数(每一条线需要用4个vertex去绘制) </summary>
        public int vertexNum;
        /// <summary> 图形的颜色 </summary>
        public Color32 vertexColor;
    }
}
