/*
 * Each test builds a MouseCoder in a fresh scene, drives simulated buttons, pointer and wheel one
 * engine frame at a time, and records every click and scroll event it raises. Frame counts stand
 * for times at sixty frames a second (the division by 60 below), so waits of 10, 12 or 18 frames
 * test the single-click delay, the double-click window and the hold threshold. The assertions
 * check which gesture kind and button flag come out, and when.
 */
using System.Collections.Generic;
using System.Linq;
using Tests.Framework;
using UnityEngine;
using Xunit;

namespace Tests.Cameras
{
    /// <summary>Job 4's rules: MouseCoder tells click, double click, hold, drag and wheel apart by their timings.</summary>
    public class MouseGestureTests
    {
        /// <summary>
        /// Each click event as it arrives: its gesture kind, button flag, the frame it came on and
        /// its drag delta; xUnit makes a new instance per test, so both lists start empty in each.
        /// </summary>
        readonly List<(InputWay way, MouseFlag flag, int frame, Vector3 delta)> clicks = new List<(InputWay, MouseFlag, int, Vector3)>();
        readonly List<(Vector3 pos, float value)> scrolls = new List<(Vector3, float)>();

        /// <summary>
        /// The listeners are added before the first step so that no event of the test is missed.
        /// </summary>
        MouseCoder Coder()
        {
            Fresh.Scene();
            var coder = new MouseCoder { onClick = new MouseCoder.MouseClickEvent(), onScroll = new MouseCoder.MouseScrollEvent() };
            coder.Bind(new GameObject("mouse").transform);
            coder.onClick.AddListener((way, rx) => clicks.Add((way, rx.flag, Time.frameCount, rx.dragDelta)));
            coder.onScroll.AddListener((pos, value) => scrolls.Add((pos, value)));
            // One frame runs before any input, so the coder starts from an idle, released state.
            EngineHost.Step();
            return coder;
        }

        /// <summary>
        /// A press held for heldFrames frames, then one more frame so the release is seen before
        /// the caller goes on.
        /// </summary>
        static void Click(int button, int heldFrames = 2)
        {
            Input.SetMouseButton(button, true);
            EngineHost.Run(heldFrames);
            Input.SetMouseButton(button, false);
            EngineHost.Step();
        }

        [Fact]
        public void OneClickComesAfterTwoTenthsOfQuietAndTwoReleasesMakeADoubleClick()
        {
            Coder();
            Click(0);
            var released = Time.frameCount;
            EngineHost.Run(10);                                          // 0.17 s: the buffer is still open
            Assert.Empty(clicks);
            EngineHost.Run(10);
            // Twenty frames after the release the buffered press must have come out as exactly one
            // single click.
            var one = Assert.Single(clicks);
            Assert.Equal((InputWay.One, MouseFlag.Left), (one.way, one.flag));
            // The click comes 12 to 15 frames after the release, that is 0.2 to 0.25 s.
            Assert.InRange((one.frame - released) / 60f, 0.2f, 0.25f);

            clicks.Clear();
            Click(1);
            EngineHost.Run(4);                                           // second release 0.1 s after the first
            Click(1);
            EngineHost.Run(30);
            // Two right releases within the window make one Double and no single clicks.
            Assert.Equal(new[] { (InputWay.Double, MouseFlag.Right) }, clicks.Select(c => (c.way, c.flag)));

            clicks.Clear();
            Click(2);
            EngineHost.Run(18);                                          // 0.3 s apart: two single clicks
            Click(2);
            EngineHost.Run(30);
            Assert.Equal(new[] { InputWay.One, InputWay.One }, clicks.Select(c => c.way));

            clicks.Clear();
            for (var i = 0; i < 3; i++) { Click(0); EngineHost.Run(3); } // three quick releases match neither
            EngineHost.Run(30);
            Assert.Empty(clicks);
        }

        [Fact]
        public void AHoldFromFifteenHundredthsAndADragAreNoClicks()
        {
            Coder();
            Input.SetMouseButton(0, true);
            EngineHost.Run(8);                                           // 0.12 s held
            Assert.Empty(clicks);
            EngineHost.Run(4);
            // From 12 frames held on, hold events are raised, possibly one per frame, and only of
            // that kind.
            Assert.NotEmpty(clicks);
            Assert.All(clicks, c => Assert.Equal(InputWay.Hold, c.way));
            Input.SetMouseButton(0, false);
            EngineHost.Run(30);
            // Releasing after a hold must not add a single click.
            Assert.DoesNotContain(clicks, c => c.way == InputWay.One);

            clicks.Clear();
            Click(0);                                                    // a short press after the hold is a click again
            EngineHost.Run(30);
            Assert.Equal(new[] { InputWay.One }, clicks.Select(c => c.way));

            clicks.Clear();
            Input.SetMouseButton(2, true);
            EngineHost.Step();
            for (var i = 1; i <= 3; i++)
            {
                // The pointer moves 5 px on X each frame while the middle button is down, so each
                // of the three drag events carries that one-frame step of (5, 0, 0).
                Input.mousePosition = new Vector3(5 * i, 0, 0);
                EngineHost.Step();
            }
            Input.SetMouseButton(2, false);
            EngineHost.Run(30);
            var drags = clicks.Where(c => c.way == InputWay.Drag).ToList();
            Assert.Equal(3, drags.Count);
            Assert.All(drags, d => Assert.Equal(new Vector3(5, 0, 0), d.delta));
            Assert.DoesNotContain(clicks, c => c.way == InputWay.One || c.way == InputWay.Double);

            clicks.Clear();
            Input.SetMouseButton(2, true);
            EngineHost.Step();
            Input.mousePosition = new Vector3(30, 0, 0);
            EngineHost.Run(2);                                           // dragged, then still before the release
            Input.SetMouseButton(2, false);
            EngineHost.Run(30);
            // Once the pointer has moved during the press, standing still before the release does
            // not turn it back into a click.
            Assert.DoesNotContain(clicks, c => c.way == InputWay.One || c.way == InputWay.Double);
        }

        [Fact]
        public void TheWheelReportsEveryFrameItTurnsWithThePointer()
        {
            Coder();
            Input.mousePosition = new Vector3(300, 200, 0);
            Input.SetAxis("Mouse ScrollWheel", 0.1f);
            EngineHost.Run(2);
            Input.SetAxis("Mouse ScrollWheel", 0f);
            EngineHost.Run(3);
            // Each of the two frames with a nonzero wheel axis gives one event with the pointer
            // position and the axis value; the frames at zero give none.
            Assert.Equal(new[] { (new Vector3(300, 200, 0), 0.1f), (new Vector3(300, 200, 0), 0.1f) }, scrolls);
        }
    }
}
