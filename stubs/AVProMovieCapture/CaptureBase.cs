// Stand-in for AVPro Movie Capture: records nothing; a capture writes an empty movie file at the path it reports.
using System;
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    public class CaptureBase : MonoBehaviour
    {
        public enum Resolution
        {
            HD_1920x1080,
            HD_1280x720,
            SD_640x480
        }

        /// <summary>Folder of the movie files; empty means "Captures" under the working directory.</summary>
        public string OutputFolderPath = "";

        public string FilenamePrefix = "MovieCapture";

        public string FilenameExtension = "mp4";

        /// <summary>The file of the current capture, or of the last one after it stopped.</summary>
        public string LastFilePath { get; private set; }

        private bool _capturing;

        /// <summary>Size of the frames the capture would take.</summary>
        protected virtual string FrameSize => "";

        public bool StartCapture()
        {
            if (_capturing) return false;
            var folder = string.IsNullOrEmpty(OutputFolderPath)
                ? Path.Combine(Environment.CurrentDirectory, "Captures")
                : OutputFolderPath;
            var name = FilenamePrefix + (FrameSize.Length > 0 ? "_" + FrameSize : "") + "_" +
                       DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "." + FilenameExtension;
            LastFilePath = Path.Combine(folder, name);
            _capturing = true;
            return true;
        }

        /// <summary>No frames are taken, so there is nothing to hold.</summary>
        public void PauseCapture()
        {
        }

        public void ResumeCapture()
        {
        }

        /// <summary>Ends the capture and writes its (empty) file at LastFilePath.</summary>
        public void StopCapture(bool skipPendingFrames = false, bool ignorePendingFileWrites = false, bool waitForFinish = false)
        {
            if (!_capturing) return;
            _capturing = false;
            Directory.CreateDirectory(Path.GetDirectoryName(LastFilePath));
            File.WriteAllBytes(LastFilePath, Array.Empty<byte>());
        }
    }
}
