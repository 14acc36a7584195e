using System.Globalization;
using UnityEngine;
using Xunit;
using static Tests.Motion.Layout;

namespace Tests.EngineMath
{
    // GlobalMath's geometry, which adsorption, the animators, the AGV work area and the undo history rest on.
    public class GlobalMathGeometryTests
    {
        [Fact]
        public void PointInRectangle_FollowsTheRectanglesAxes_AndItsEdgesAreOutside()
        {
            Vector3 center = new Vector3(10, 0, 5);
            Quaternion turn = Quaternion.Euler(0, 45, 0);
            Vector3 lengthDir = turn * Vector3.forward, widthDir = turn * Vector3.right;

            Assert.True(GlobalMath.IsPointInTheRectangle(center + lengthDir * 1.5f + widthDir * 0.5f, center, 2f, lengthDir, 1f, widthDir));
            Assert.False(GlobalMath.IsPointInTheRectangle(center + widthDir * 1.5f, center, 2f, lengthDir, 1f, widthDir));
            // Inside the unturned box of the same size, but outside the turned one.
            Assert.False(GlobalMath.IsPointInTheRectangle(center + new Vector3(1.9f, 0, 0), center, 2f, lengthDir, 1f, widthDir));

            // The XZ form: length along X, width along Z, height ignored, edges outside.
            Assert.True(GlobalMath.IsPointInTheRectangle(center + new Vector3(1.9f, 100f, 0.9f), center, 2f, 1f));
            Assert.False(GlobalMath.IsPointInTheRectangle(center + new Vector3(0.9f, 0f, 1.9f), center, 2f, 1f));
            Assert.False(GlobalMath.IsPointInTheRectangle(center + new Vector3(2f, 0f, 0f), center, 2f, 1f));
        }

        [Fact]
        public void BoundRect_OfTurnedBoxes_GrowsToHoldEachBox()
        {
            Quaternion turn = Quaternion.Euler(0, 45, 0);
            Vector3 max = Vector3.zero, min = Vector3.zero;

            // A 2 x 2 x 4 area turned 45 degrees at (10,0,0), as AgvWorkAreaMotion passes its transform's axes.
            GlobalMath.GetTheBoundRect(new Vector3(10, 0, 0), turn * Vector3.forward * 2f, turn * Vector3.right * 1f, Vector3.up, ref max, ref min);
            // A small box at the origin only pushes out the minimum x.
            GlobalMath.GetTheBoundRect(Vector3.zero, new Vector3(0, 0, 0.5f), new Vector3(0.5f, 0, 0), new Vector3(0, 0.25f, 0), ref max, ref min);

            float reach = 3f / Mathf.Sqrt(2f);
            Assert.Equal(new Vector3(10 + reach, 1, reach).ToString("F4"), max.ToString("F4"));
            Assert.Equal(new Vector3(-0.5f, -1, -reach).ToString("F4"), min.ToString("F4"));
        }

        [Fact]
        public void MoveIsComplete_OnlyWhenTheLongestRemainingAxisIsWithinOneStep()
        {
            Vector3 target = new Vector3(5, 0, 1), step = new Vector3(0.1f, 0, 0.5f);

            Assert.False(GlobalMath.IsCompleteTheMove(Vector3.zero, target, step));
            // X is within one step, but Z still has the longest way to go.
            Assert.False(GlobalMath.IsCompleteTheMove(new Vector3(4.95f, 0, 0.2f), target, step));
            Assert.True(GlobalMath.IsCompleteTheMove(new Vector3(4.95f, 0, 0.7f), target, step));
        }

        [Fact]
        public void TextForms_ReadBackWhatTheyWrite_AndMissingPartsAreZero()
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Vector3 v = new Vector3(1.25f, -3.5f, 1200f);
                Assert.Equal("1.25,-3.5,1200", GlobalMath.TransformVec3ToString(v));
                Assert.True(GlobalMath.TransformStringToVec3(GlobalMath.TransformVec3ToString(v)).Equals(v));
                Color c = new Color(0.25f, 0.5f, 1f, 0.75f);
                Assert.True(GlobalMath.TransformStringToColor(GlobalMath.TransformColorToString(c)).Equals(c));

                Assert.True(GlobalMath.TransformStringToVec3("1,2").Equals(new Vector3(1, 2, 0)));
                Assert.Equal(new Vector3Int(0, 7, 0), GlobalMath.TransformStringToVec3Int("x,7"));
                Assert.Equal(new Vector3Int(4, 5, 6), GlobalMath.TransformStringToVec3Int(GlobalMath.TransformVec3IntToString(new Vector3Int(4, 5, 6))));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void AScaleDraggedOnAMachineWithADecimalCommaIsUndoneToTheOldScale()
        {
            Player.OpenEditor();
            Tests.Files.CustomModelTests.Import("box.fbx", "箱子");
            var box = Place("1000", Vector3.zero);
            Tests.Ecs.EditingJobTests.Tool("BianJi");
            EngineHost.Step();

            CultureInfo saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");      // 1,5 for one and a half
            try
            {
                // the scale tool's x handle hovered, pressed, pulled 1 m out in quarters and let go, as EditingJobTests
                // does: the step kept is "1.2067,0,0"
                var grab = GameGizmos.Instance.TransformGizmos.transform.GetChild(2).GetChild(0).position;
                foreach (var (x, down) in new[] { (0f, false), (0f, false), (0f, true), (0.25f, true), (0.5f, true), (0.75f, true), (1f, true), (1f, false) })
                    Mouse(grab + new Vector3(x, 0, 0), down);
                Assert.Equal(2.2067f, Trans(box).Scale.Value.x, 3);

                Tests.Ecs.EditingJobTests.Tool("ShangYiBu");
                var scale = Trans(box).Scale.Value;
                Assert.Equal((1f, 1f, 1f), ((float)System.Math.Round(scale.x, 3), scale.y, scale.z));

                // turned 30° about y, then 40° about its own x in the property view: the step kept is "0.8660254,0,-0.5,40"
                Player.Type("RightWindow/DevInfoView/PropertyView_FBXMODEL/RotateItem/YItem/InputField (TMP)", "30");
                Player.Type("RightWindow/DevInfoView/PropertyView_FBXMODEL/RotateItem/XItem/InputField (TMP)", "40");
                Tests.Ecs.EditingJobTests.Tool("ShangYiBu");
                Assert.Equal(new Vector3Int(0, 30, 0), Trans(box).EulerAngles.Value);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
