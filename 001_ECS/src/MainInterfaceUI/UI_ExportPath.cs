/*
 * Sub-window that shows and picks the export folder held in DataSave.savePath. Opening it refills
 * the field, and the button opens a folder picker. A non-blank choice is stored and persisted
 * through LoadDataToDataSave.SaveSavePath.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_ExportPath : UI_ChildWindow
    {
        public TMP_InputField inputPath;
        public Button getPath;
        protected override void WhenClosedWindow()
        {
        }

        protected override void WhenOpenedWindow()
        {

            LoadAddPath();
        }

        private void Start()
        {
            getPath.onClick.AddListener(GetPath);

            inputPath.onEndEdit.AddListener(ReturnPath);

        }


        private void ReturnPath(string s)
        {
            // Any typed text is replaced by the stored path when editing ends, so only the picker
            // can change the path.
            inputPath.text = DataSave.savePath;

        }

        void LoadAddPath()
        {
            inputPath.interactable = true;
            inputPath.text = DataSave.savePath;
        }

        private void GetPath()
        {
            Debug.Log("打开文件");
            string path = Crosstales.FB.FileBrowser.Instance.OpenSingleFolder("选择路径：", DataSave.savePath);

            SetSavePath(path);
        }

        private void SetSavePath(string path)
        {
            // A null, empty or whitespace-only result leaves the stored path unchanged.
            if (path != null && path.Trim() != "")
            {

                DataSave.savePath = path;
                LoadDataToDataSave.SaveSavePath(DataSave.savePath);
                inputPath.text = DataSave.savePath;
            }
        }

        void Update()
        {

        }
    }
}
