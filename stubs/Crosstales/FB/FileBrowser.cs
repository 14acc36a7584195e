// Stand-in for the Crosstales file browser: no dialog opens; every dialog returns the path set in Answer.
namespace Crosstales.FB
{
    public class FileBrowser : Crosstales.Common.Util.Singleton<FileBrowser>
    {
        /// <summary>The path the user "chooses" in every dialog; null or empty means the dialog was cancelled.</summary>
        public static string Answer { get; set; } = "";

        public string OpenSingleFile(params string[] extensions) => Answer ?? "";

        public string OpenSingleFolder(string title = "", string directory = "") => Answer ?? "";

        public string SaveFile(string title = "", string directory = "", string defaultName = "", params string[] extensions) => Answer ?? "";
    }
}
