namespace EditorMode.Model.Environment
{
    /// <summary>
    /// 请求切换的主窗口相机（RequestSwitchCamera 的序号：0 透视，1 顶视图）
    /// </summary>
    public enum CameraType
    {
        EditorModeCamera = 1,
    }
}
