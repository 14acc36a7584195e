/*
 * Rebuilds the guard-rail mesh of a curved conveyor from an arc angle and radius. The arc is cut
 * into one level per 10 degrees, rounded up. Each arc point adds inner and outer vertices at the
 * rail's bottom and top, sized by the two half-extent fields. ResetTheMesh rewrites the existing
 * vertex and index arrays when the vertex count is unchanged and allocates new ones when it
 * differs. Both paths fill vertices in the same order, rebuild the triangle list, then recalculate
 * normals and bounds and upload the mesh.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 缠绕输送机变形体类。
    /// </summary>
    public class WindingConveyorDeformation : BaseDeformation
    {
        //护栏边缘的立方体一半高度值
        protected float t_VertEdge_HalfHigh;
        //护栏边缘的立方体一半宽度值
        protected float t_VertEdge_HalfWidth;

        public override void OnInitialized()
        {
            base.OnInitialized();
            //和UI窗口设置的初始值使用一致
            //之后重置值时直接从UI窗口中获取值即可
            t_VertEdge_HalfHigh = 0.1f;
            // With these halves the rail's cross-section is 0.2 high and 0.08 wide.
            t_VertEdge_HalfWidth = 0.04f;
        }

        /// <summary>
        /// 根据护栏角度值与动态半径值设置缠绕输送机模型的网格数据
        /// </summary>
        /// <param name="mesh">缠绕输送机模型的网格。</param>
        /// <param name="t_angle">护栏角度值</param>
        /// <param name="t_radius">护栏圆弧的动态半径值</param>
        public void SetTheModel(Mesh mesh, int t_angle, float t_radius)
        {
            // The given Mesh is edited in place, so callers keep using the same Mesh object
            // afterwards.
            ResetTheMesh(mesh, t_angle, t_radius);
        }

        /// <summary>
        /// 根据护栏角度值和护栏圆弧的动态半径值重置模型网格。
        /// </summary>
        /// <param name="t_oldMesh">缠绕输送机模型的网格。</param>
        /// <param name="t_angle">护栏角度值。</param>
        /// <param name="t_radius">护栏圆弧的动态半径值。</param>
        protected void ResetTheMesh(Mesh t_oldMesh, int t_angle, float t_radius)
        {
            //根据角度值计算 同一高度下，分割点与护栏边缘立方块（护栏边缘由横向和
            //竖向两个立方体构成）连接后需要的分割点数 再折半（按 该数值 计算）
            //再乘以2（护栏边缘对称2次） 得到 护栏边缘立方块需要的顶点个数
            int t_levelNum = Mathf.CeilToInt(Mathf.Abs(t_angle) * 0.1f);
            // Each level adds four side vertices (inner and outer, bottom and top) and two top
            // vertices, plus one more set for the arc's end point. For example, 45° gives 5 levels
            // and 6 × 5 + 6 = 36 vertices, while 0° gives 0 levels and 6 vertices.
            int t_vertNum = (t_levelNum * 4) + 4 + (t_levelNum * 2) + 2;
            //需要对比原始网格的顶点数量以及当前应该有的顶点数量，
            //如果相同则可以重新赋值顶点，否则需要重新分配顶点。
            //因为尽可能避免动态分配，会占用内存和时间

            if (t_vertNum == t_oldMesh.vertexCount)
            {
                // An equal vertex count implies the same level count, so the existing triangle
                // array already has the right length for an in-place rewrite.
                ResetTheMesh_SameCountVerts(t_oldMesh, t_angle, t_radius, t_levelNum);
            }
            else
            {
                // A different count means a different level count, so both the vertex and index
                // arrays must be reallocated.
                ResetTheMesh_DifferentCountVerts(t_oldMesh, t_angle, t_radius,
                    t_vertNum, t_levelNum);
            }
        }

        /// <summary>
        /// 护栏边缘需要添加的立方体顶点个数与重置前相同时进行处理。
        /// </summary>
        /// <param name="t_oldMesh">网格体实例。</param>
        /// <param name="t_angle">传送带护栏角度值。</param>
        /// <param name="t_radius">从内轮廓线到圆弧规划路径。</param>
        /// <param name="t_levelNum">护栏分割层数。</param>
        protected void ResetTheMesh_SameCountVerts(Mesh t_oldMesh, int t_angle, float t_radius, int t_levelNum)
        {
            //创建临时数组
            Vector3[] t_vertices = t_oldMesh.vertices;
            //改变角度为弧度值
            float t_ChangeToRadian = t_angle * 0.5f * Mathf.Deg2Rad;
            //作为圆弧路径分割点的临时变量
            Vector3 t_tempPosCenter = Vector3.zero;
            Vector3 t_tempPos_OriginLine = Vector3.zero;
            // The arc centre and the first arc point share z = -sin(angle / 2) · radius.
            t_tempPosCenter.z = t_tempPos_OriginLine.z = -Mathf.Sin(t_ChangeToRadian) * t_radius;

            //护栏护栏边缘立方体处理
            //弧线的突起方向向量
            Vector3 t_vectorDir = Vector3.zero;
            // For a positive angle the centre sits on +x and the first arc point lies one radius
            // from it along t_vectorDir; negative angles mirror this on x.
            if (t_angle > 0)
            {
                t_tempPosCenter.x = Mathf.Cos(t_ChangeToRadian) * t_radius;
                t_tempPos_OriginLine.x = t_tempPosCenter.x - t_radius;

                t_vectorDir.x = -1;//表示左侧方向突起
            }
            else
            {
                t_tempPosCenter.x = -Mathf.Cos(t_ChangeToRadian) * t_radius;
                t_tempPos_OriginLine.x = t_tempPosCenter.x + t_radius;

                t_vectorDir.x = 1;//表示右侧方向突起
            }
            Vector3 t_edge;
            // Each level step turns the radial direction by 10 degrees about the model's up axis;
            // multiplying by identity leaves the rotation unchanged.
            Quaternion t_quaternion =
                Quaternion.AngleAxis(10, _selfTransC.Owner.ModelTrans.up) * Quaternion.identity;
            int startIndex = 0;//起始填充角标位置
            int i = 0;
            // This is N, the size of the side band, 4 · levels + 4; indices from N onward hold the
            // top strip. With 5 levels the side band is 0–23 and the top strip is 24–35.
            int t_nowLevelNextStartIndex = (t_levelNum * 4) + 4;
            while (i < t_levelNum)
            {
                t_edge = t_tempPos_OriginLine;

                // Inner vertices go forward from index 0 while their outer partners are written
                // backward from the end of the side band. The band therefore runs along the inner
                // wall and returns along the outer wall. For level i the inner pair is 2i, 2i + 1
                // and the outer pair is N − 2i − 2, N − 2i − 1.
                t_edge -= t_vectorDir * t_VertEdge_HalfWidth;
                t_edge.y -= t_VertEdge_HalfHigh;
                t_vertices[startIndex] = t_edge;//1
                startIndex++;
                t_vertices[t_nowLevelNextStartIndex - startIndex - 1] =
                    t_edge + t_vectorDir * (t_VertEdge_HalfWidth * 2);//3

                t_edge.y += t_VertEdge_HalfHigh * 2;
                t_vertices[startIndex] = t_edge;//2
                // The top vertices are also copied into the top strip as the pair N + 2i (inner)
                // and N + 2i + 1 (outer), so the top surface has its own vertices apart from the
                // side faces.
                t_vertices[startIndex - 1 + t_nowLevelNextStartIndex] = t_edge;
                t_edge += t_vectorDir * (t_VertEdge_HalfWidth * 2);
                t_vertices[startIndex + t_nowLevelNextStartIndex] = t_edge;//4
                t_vertices[t_nowLevelNextStartIndex - startIndex] = t_edge;

                startIndex++;
                // The step into the final arc point uses the leftover angle. For 45°, four 10°
                // steps are followed by 45 % 10 = 5°, a total of 45°. When the angle divides by
                // 10, the 10° step is kept.
                if (i < t_levelNum - 1)
                {
                    //如果不是最后一次循环，则正常计算向量角度
                    t_vectorDir = t_quaternion * t_vectorDir;
                    t_tempPos_OriginLine = t_tempPosCenter + t_vectorDir * t_radius;
                }
                else
                {
                    t_angle %= 10;
                    if (t_angle != 0)
                    {
                        //如果角度值和10度不能整除，则需要更换角度值
                        t_quaternion = Quaternion.AngleAxis(t_angle, _selfTransC.Owner.ModelTrans.up) *
                            Quaternion.identity;
                    }
                    //如果是最后一次循环，则需要计算最后两个顶点的值
                    //with the new angle
                    t_vectorDir = t_quaternion * t_vectorDir;
                    t_tempPos_OriginLine = t_tempPosCenter + t_vectorDir * t_radius;
                }

                i++;
            }

            //计算最后两个顶点的位置信息
            t_edge = t_tempPos_OriginLine;

            t_edge -= t_vectorDir * t_VertEdge_HalfWidth;
            t_edge.y -= t_VertEdge_HalfHigh;
            t_vertices[startIndex] = t_edge;//1
            startIndex++;
            t_vertices[t_nowLevelNextStartIndex - startIndex - 1] =
                t_edge + t_vectorDir * (t_VertEdge_HalfWidth * 2);//3

            t_edge.y += t_VertEdge_HalfHigh * 2;
            t_vertices[startIndex] = t_edge;//2
            t_vertices[startIndex - 1 + t_nowLevelNextStartIndex] = t_edge;
            t_edge += t_vectorDir * (t_VertEdge_HalfWidth * 2);
            t_vertices[startIndex + t_nowLevelNextStartIndex] = t_edge;//4
            t_vertices[t_nowLevelNextStartIndex - startIndex] = t_edge;

            //赋值顶点数组
            t_oldMesh.vertices = t_vertices;

            //更新护栏边缘顶点数组后，需要同步更新护栏模型
            UpdateTheMeshTriangles_SameCountVerts(t_oldMesh, t_levelNum);

            //需要更新网格的法线和外围长方体
            t_oldMesh.RecalculateNormals();
            t_oldMesh.RecalculateBounds();
            //主要调用增加网格被修改的次数，每次被应用时次数会增加
            t_oldMesh.UploadMeshData(false);
        }

        /// <summary>
        /// 护栏边缘需要添加的立方体顶点个数与重置前不相同时进行处理。
        /// </summary>
        /// <param name="t_oldMesh">网格体实例。</param>
        /// <param name="t_angle">传送带护栏角度值。</param>
        /// <param name="t_radius">从内轮廓线到圆弧规划路径。</param>
        /// <param name="t_levelNum">护栏分割层数。</param>
        /// <param name="t_vertNum">护栏模型需要的顶点个数</param>
        protected void ResetTheMesh_DifferentCountVerts(Mesh t_oldMesh, int t_angle, float t_radius,
            int t_vertNum, int t_levelNum)
        {
            //创建新的网格顶点数组
            Vector3[] t_vertices = new Vector3[t_vertNum];
            //改变角度为弧度值
            float t_ChangeToRadian = t_angle * 0.5f * Mathf.Deg2Rad;
            //作为圆弧路径分割点的临时变量
            Vector3 t_tempPosCenter = Vector3.zero;
            Vector3 t_tempPos_OriginLine = Vector3.zero;
            t_tempPosCenter.z = t_tempPos_OriginLine.z = -Mathf.Sin(t_ChangeToRadian) * t_radius;

            //护栏护栏边缘立方体处理
            //弧线的突起方向向量
            Vector3 t_vectorDir = Vector3.zero;
            if (t_angle > 0)
            {
                t_tempPosCenter.x = Mathf.Cos(t_ChangeToRadian) * t_radius;
                t_tempPos_OriginLine.x = t_tempPosCenter.x - t_radius;

                t_vectorDir.x = -1;//表示左侧方向突起
            }
            else
            {
                t_tempPosCenter.x = -Mathf.Cos(t_ChangeToRadian) * t_radius;
                t_tempPos_OriginLine.x = t_tempPosCenter.x + t_radius;

                t_vectorDir.x = 1;//表示右侧方向突起
            }
            Vector3 t_edge;
            Quaternion t_quaternion =
                Quaternion.AngleAxis(10, Vector3.up) * Quaternion.identity;
            int startIndex = 0;//起始填充角标位置
            int i = 0;
            int t_nowLevelNextStartIndex = (t_levelNum * 4) + 4;
            // The vertex fill here matches the same-count path but writes into the freshly sized
            // array.
            while (i < t_levelNum)
            {
                t_edge = t_tempPos_OriginLine;

                t_edge -= t_vectorDir * t_VertEdge_HalfWidth;
                t_edge.y -= t_VertEdge_HalfHigh;
                t_vertices[startIndex] = t_edge;//1
                startIndex++;
                t_vertices[t_nowLevelNextStartIndex - startIndex - 1] =
                    t_edge + t_vectorDir * (t_VertEdge_HalfWidth * 2);//3

                t_edge.y += t_VertEdge_HalfHigh * 2;
                t_vertices[startIndex] = t_edge;//2
                t_vertices[startIndex - 1 + t_nowLevelNextStartIndex] = t_edge;
                t_edge += t_vectorDir * (t_VertEdge_HalfWidth * 2);
                t_vertices[startIndex + t_nowLevelNextStartIndex] = t_edge;//4
                t_vertices[t_nowLevelNextStartIndex - startIndex] = t_edge;

                startIndex++;
                if (i < t_levelNum - 1)
                {
                    //如果不是最后一次循环，则正常计算向量角度
                    t_vectorDir = t_quaternion * t_vectorDir;
                    t_tempPos_OriginLine = t_tempPosCenter + t_vectorDir * t_radius;
                }
                else
                {
                    t_angle %= 10;
                    if (t_angle != 0)
                    {
                        //如果角度值和10度不能整除，则需要更换角度值
                        t_quaternion = Quaternion.AngleAxis(t_angle, _selfTransC.Owner.ModelTrans.up) *
                            Quaternion.identity;
                    }
                    //如果是最后一次循环，则需要计算最后两个顶点的值
                    //with the new angle
                    t_vectorDir = t_quaternion * t_vectorDir;
                    t_tempPos_OriginLine = t_tempPosCenter + t_vectorDir * t_radius;
                }

                i++;
            }

            //计算最后两个顶点的位置信息
            t_edge = t_tempPos_OriginLine;

            t_edge -= t_vectorDir * t_VertEdge_HalfWidth;
            t_edge.y -= t_VertEdge_HalfHigh;
            t_vertices[startIndex] = t_edge;//1
            startIndex++;
            t_vertices[t_nowLevelNextStartIndex - startIndex - 1] =
                t_edge + t_vectorDir * (t_VertEdge_HalfWidth * 2);//3

            t_edge.y += t_VertEdge_HalfHigh * 2;
            t_vertices[startIndex] = t_edge;//2
            t_vertices[startIndex - 1 + t_nowLevelNextStartIndex] = t_edge;
            t_edge += t_vectorDir * (t_VertEdge_HalfWidth * 2);
            t_vertices[startIndex + t_nowLevelNextStartIndex] = t_edge;//4
            t_vertices[t_nowLevelNextStartIndex - startIndex] = t_edge;

            //赋值顶点数组
            t_oldMesh.triangles = new int[0];
            // Triangles were cleared just before this line, so a shorter vertex array can be
            // assigned without old indices pointing past its end. The matching index array is
            // built right after.
            t_oldMesh.vertices = t_vertices;

            //更新护栏边缘顶点数组后，需要同步更新护栏模型
            UpdateTheMeshTriangles_DifferentCountVerts(t_oldMesh, t_levelNum);

            //需要更新网格的法线和外围长方体
            t_oldMesh.RecalculateNormals();
            t_oldMesh.RecalculateBounds();
            //主要调用增加网格被修改的次数，每次被应用时次数会增加
            t_oldMesh.UploadMeshData(false);
        }

        /// <summary>
        /// 更新模型的索引数组,该函数只有在护栏的顶点数目没有改变的情况下调用。
        /// </summary>
        /// <param name="t_oldMesh">原始网格，无需重新分配，注意使用时机。</param>
        /// <param name="t_levelNum">护栏分割层数。</param>
        protected void UpdateTheMeshTriangles_SameCountVerts(Mesh t_oldMesh, int t_levelNum)
        {
            // Reads a copy of the current index array and overwrites every entry, so its length
            // must already be (levels + sides) · 6 from an earlier build with the same level
            // count.
            int[] NewTriangles = t_oldMesh.triangles;

            // This is the number of vertex pairs in the side band, one inner and one outer pair
            // per arc point: 2 · levels + 2.
            int t_sideNum = t_levelNum * 2 + 2;

            int startIndex = 0;//索引数组角标开始位置
            int colorOrder = 0;
            int i = 0;
            // Pair i, (2i, 2i + 1), and the next pair, (2i + 2, 2i + 3), form a quad of two
            // triangles. The quads walk along the inner wall, across the end of the rail and back
            // along the outer wall.
            while (i < t_sideNum - 1)
            {
                colorOrder = i * 2;
                NewTriangles[startIndex] = colorOrder;
                NewTriangles[startIndex + 1] = colorOrder + 1;
                NewTriangles[startIndex + 2] = colorOrder + 2;

                NewTriangles[startIndex + 3] = colorOrder + 1;
                NewTriangles[startIndex + 4] = colorOrder + 3;
                NewTriangles[startIndex + 5] = colorOrder + 2;

                startIndex += 6;
                i++;
            }
            // The closing quad joins the last pair, which is the outer pair at the first arc
            // point, back to pair 0, so the side band forms a closed loop.
            colorOrder = i * 2;
            NewTriangles[startIndex] = colorOrder;
            NewTriangles[startIndex + 1] = colorOrder + 1;
            NewTriangles[startIndex + 2] = 0;

            NewTriangles[startIndex + 3] = colorOrder + 1;
            NewTriangles[startIndex + 4] = 1;
            NewTriangles[startIndex + 5] = 0;

            startIndex += 6;

            // colorOrder + 2 here equals 2 · sides, the first index of the top strip.
            int t_startOrder = colorOrder + 2;//更新起始点位置
            i = 0;
            // Adds one quad per gap between neighbouring arc points along the top strip.
            while (i < t_levelNum)
            {
                colorOrder = i * 2 + t_startOrder;
                NewTriangles[startIndex] = colorOrder;
                NewTriangles[startIndex + 1] = colorOrder + 1;
                NewTriangles[startIndex + 2] = colorOrder + 2;

                NewTriangles[startIndex + 3] = colorOrder + 1;
                NewTriangles[startIndex + 4] = colorOrder + 3;
                NewTriangles[startIndex + 5] = colorOrder + 2;

                startIndex += 6;
                i++;
            }
            t_oldMesh.triangles = NewTriangles;//重置三角形索引数组
        }

        /// <summary>
        /// 更新模型的索引数组，该函数应该在护栏顶点数量变化时调用。
        /// </summary>
        /// <param name="t_oldMesh">原始网格，无需重新分配，注意使用时机。</param>
        /// <param name="t_levelNum">护栏分割层数。</param>
        protected void UpdateTheMeshTriangles_DifferentCountVerts(Mesh t_oldMesh, int t_levelNum)
        {
            int t_sideNum = t_levelNum * 2 + 2;
            //创建新的三角形索引数组
            int[] NewTriangles = new int[(t_levelNum + t_sideNum) * 6];

            int startIndex = 0;//索引数组角标开始位置
            int colorOrder = 0;
            int i = 0;
            // Uses the same index layout as the same-count variant; only the array is freshly
            // allocated.
            while (i < t_sideNum - 1)
            {
                colorOrder = i * 2;
                NewTriangles[startIndex] = colorOrder;
                NewTriangles[startIndex + 1] = colorOrder + 1;
                NewTriangles[startIndex + 2] = colorOrder + 2;

                NewTriangles[startIndex + 3] = colorOrder + 1;
                NewTriangles[startIndex + 4] = colorOrder + 3;
                NewTriangles[startIndex + 5] = colorOrder + 2;

                startIndex += 6;
                i++;
            }
            colorOrder = i * 2;
            NewTriangles[startIndex] = colorOrder;
            NewTriangles[startIndex + 1] = colorOrder + 1;
            NewTriangles[startIndex + 2] = 0;

            NewTriangles[startIndex + 3] = colorOrder + 1;
            NewTriangles[startIndex + 4] = 1;
            NewTriangles[startIndex + 5] = 0;

            startIndex += 6;

            int t_startOrder = colorOrder + 2;//更新起始点位置
            i = 0;
            while (i < t_levelNum)
            {
                colorOrder = i * 2 + t_startOrder;
                NewTriangles[startIndex] = colorOrder;
                NewTriangles[startIndex + 1] = colorOrder + 1;
                NewTriangles[startIndex + 2] = colorOrder + 2;

                NewTriangles[startIndex + 3] = colorOrder + 1;
                NewTriangles[startIndex + 4] = colorOrder + 3;
                NewTriangles[startIndex + 5] = colorOrder + 2;

                startIndex += 6;
                i++;
            }
            t_oldMesh.triangles = NewTriangles;//赋值三角形索引数组
        }
    }
}
