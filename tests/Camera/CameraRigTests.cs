using Tests.Legacy;
using UnityEngine;
using Xunit;

namespace Tests.Cameras
{
    /// <summary>The preview's camera rig about a picked device: a left drag orbits it, a middle drag pans, the wheel zooms.</summary>
    public class CameraRigTests
    {
        static void Drag(int button, Vector3 step, int frames)
        {
            Input.mousePosition = new Vector3(100, 100, 0);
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
        public void ThePickedDeviceIsOrbitedPannedAndZoomed()
        {
            var device = FrontEnd.Pick(FrontEnd.Preview(), "堆垛机货架001").position;
            EngineHost.Run(40);
            var cam = Camera.main.transform;
            var before = cam.position - device;
            Assert.Equal(8, before.magnitude, 1);

            Drag(0, new Vector3(12, 0, 0), 30);                                 // left drag: about the device, as far away
            var after = cam.position - device;
            Assert.Equal(before.magnitude, after.magnitude, 1);
            Assert.True(Vector3.SignedAngle(Vector3.ProjectOnPlane(before, Vector3.up), Vector3.ProjectOnPlane(after, Vector3.up), Vector3.up) > 1);

            var (at, right) = (cam.position, cam.right);
            Drag(2, new Vector3(8, 0, 0), 30);                                  // middle drag: against the drag
            Assert.True(Vector3.Dot(cam.position - at, right) < -0.1f);

            (at, var forward) = (cam.position, cam.forward);
            Input.SetAxis("Mouse ScrollWheel", 0.1f);                            // the wheel: along the view
            EngineHost.Run(30);
            Input.SetAxis("Mouse ScrollWheel", 0);
            EngineHost.Step();
            Assert.True(Vector3.Dot(cam.position - at, forward) > 0.1f);
            FrontEnd.NoExceptions();
        }
    }
}
