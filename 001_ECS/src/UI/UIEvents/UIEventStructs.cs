namespace UI.UIEvents
{
    public struct EnableTitleBtnBarEvent
    {
        public bool IsOn;
    }

    public struct OnChoseCameraDataEvent
    {
        public int index;
    }

    public struct SetAddCameraRecordTogIsOn
    {
        public bool IsOn;
    }

    public struct UpdateModelIFPanelTitleStr
    {
        public string Title;
    }

    public struct WhenAddPathCameraRecordSuccess
    {
        public string Uid;
    }
}
