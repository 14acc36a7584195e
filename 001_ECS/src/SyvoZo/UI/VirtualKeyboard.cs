using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace SyvoZo.UI
{
    /// <summary>
    /// The system's touch keyboard (Windows TabTip); where there is none, nothing opens.
    /// </summary>
    public class VirtualKeyboard
    {
        private const string TabTipPath = @"C:\Program Files\Common Files\microsoft shared\ink\TabTip.exe";

        public void ShowTouchKeyboard()
        {
            // On other systems, or without that file, this does nothing.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && File.Exists(TabTipPath))
            {
                Process.Start(new ProcessStartInfo(TabTipPath) { UseShellExecute = true });
            }
        }

        public void HideTouchKeyboard()
        {
            // Ends every process named TabTip, including one not started here; with none running,
            // nothing happens.
            foreach (var process in Process.GetProcessesByName("TabTip"))
            {
                process.Kill();
            }
        }
    }
}
