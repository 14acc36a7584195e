using System.Collections.Generic;
using SyvoZo;
using Tests.Framework;
using UnityEngine;
using Xunit;

namespace Tests.Cameras
{
    /// <summary>Job 3: the camera rig looks at its default, orbits, pans and zooms; a device under the mouse is picked by click and double click.</summary>
    public class CameraRigTests
    {
        static readonly Vector3 Device = new Vector3(10, 0, 10);

        static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) =>
            Assert.True(Vector3.Distance(expected, actual) < within, $"{expected} != {actual}");

        /// <summary>The preview scene: the main camera, the input hub, the rig and one conveyor as the device map holds it.</summary>
        static (CameraMgr rig, InputMgr input, UnityEngine.Camera camera) Scene()
        {
            EngineHost.Reset();
            var (rig, input, camera) = PreviewScene.Make(("辊道机", Device));
            var root = rig.Get<Transform>("_DefaultTarget");
            new GameObject("body").AddComponent<BoxCollider>().transform.SetParent(root, false);
            rig._Euler_45 = new Vector3(45, 0, 0);
            rig._AreaBounds = new Bounds(Vector3.zero, Vector3.one * 200);
            foreach (var (prefs, bind) in new (string, System.Action<CameraMgr, PrefsSO_FloatRange>)[]
                     { ("move", (r, p) => r.BindMove(p)), ("scroll", (r, p) => r.BindScroll(p)), ("turn", (r, p) => r.BindTrun(p, p)) })
            {
                var asset = ScriptableObject.CreateInstance<PrefsSO_FloatRange>();              // the user's speed settings, at 1
                asset.Set(1);
                bind(rig, asset);
            }
            EngineHost.Step();
            return (rig, input, camera);
        }

        static void Drag(int button, Vector3 from, Vector3 step, int frames)
        {
            Input.mousePosition = from;
            Input.SetMouseButton(button, true);
            EngineHost.Step();
            for (int i = 0; i < frames; i++)
            {
                Input.mousePosition += step;
                EngineHost.Step();
            }
            Input.SetMouseButton(button, false);
            EngineHost.Run(20);
        }

        [Fact]
        public void TheRigLooksAtItsDefaultPicksADeviceOrbitsItPansAndZooms()
        {
            var (rig, input, camera) = Scene();
            var cam = camera.transform;
            rig.Run();                                                          // the 45° view, aimed at the default 20 away
            EngineHost.Run(31);
            var start = Device - Quaternion.Euler(45, 0, 0) * Vector3.forward * 20;
            Near(start, cam.position);
            Near(new Vector3(45, 0, 0), cam.eulerAngles);

            var picked = new List<string>();
            input.OnOneClickEvent += uid => picked.Add("one " + uid);
            input.DoubleClickDeviceEvent += uid => picked.Add("double " + uid);
            Input.mousePosition = camera.WorldToScreenPoint(Device);
            EngineHost.Step();
            Input.SetMouseButton(0, true);
            EngineHost.Step();
            Input.SetMouseButton(0, false);
            EngineHost.Run(12);                                                 // a click only selects
            Assert.Equal(new[] { "one 辊道机001" }, picked);
            Near(start, cam.position);
            Input.SetMouseButton(0, true);                                      // a second click within 0.5 s
            EngineHost.Step();
            Input.SetMouseButton(0, false);
            EngineHost.Run(31);
            Assert.Equal(new[] { "one 辊道机001", "double 辊道机001" }, picked);
            Assert.Equal(9, GameMode.Instance.GetDevice("辊道机001").mBaseModel.selfObj.layer);   // GameMode marks it chosen
            var close = Device + new Vector3(1, 1, 0).normalized * 8;           // 8 away, above and to the side
            Near(close, cam.position);

            var before = cam.position - Device;
            Drag(0, new Vector3(100, 100, 0), new Vector3(12, 0, 0), 30);       // left drag orbits the device
            var after = cam.position - Device;
            Assert.Equal(8, after.magnitude, 2);
            Assert.Equal(30 * 12 / 60f, Vector3.SignedAngle(Vector3.ProjectOnPlane(before, Vector3.up), Vector3.ProjectOnPlane(after, Vector3.up), Vector3.up), 1);

            var right = cam.right;
            var at = cam.position;
            Drag(2, new Vector3(100, 100, 0), new Vector3(8, 0, 0), 30);        // middle drag pans against the drag, 1 unit a second
            Near(at - right * 0.5f, cam.position);

            at = cam.position;
            var forward = cam.forward;
            Input.SetAxis("Mouse ScrollWheel", 0.1f);                            // the wheel moves along the view, 1 unit a second
            EngineHost.Run(30);
            Input.SetAxis("Mouse ScrollWheel", 0);
            EngineHost.Step();
            Near(at + forward * 0.5f, cam.position);
        }

        [Fact]
        public void AtTheEdgeOfItsAreaTheOrbitStopsOnlyForADragOutward()
        {
            var (rig, _, camera) = Scene();
            var cam = camera.transform;
            rig.Run();
            EngineHost.Run(31);
            var target = new GameObject("target").transform;
            target.position = new Vector3(0, 0, 5);
            rig._AreaBounds = new Bounds(new Vector3(0, 5, 5), new Vector3(20, 10, 10));   // z from 0 to 10
            rig.SetLookTarget(target, new Vector3(0, 5, -5), Mathf.Sqrt(50), 0);             // on the near edge, looking at the target
            EngineHost.Run(2);
            Near(new Vector3(0, 5, 0), cam.position);
            Drag(0, new Vector3(100, 100, 0), new Vector3(-12, 0, 0), 10);       // dragging left there would push it out
            Near(new Vector3(0, 5, 0), cam.position);
            Drag(0, new Vector3(100, 100, 0), new Vector3(12, 0, 0), 10);        // dragging right turns it in about the target
            Assert.Equal(-Mathf.Sqrt(50) * Mathf.Sin(10 * 12 / 60f * Mathf.Deg2Rad) * Mathf.Sqrt(0.5f), cam.position.x, 2);
            Assert.Equal(Mathf.Sqrt(50), Vector3.Distance(cam.position, target.position), 2);
        }
    }
}
