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

    /// <summary>The model editor panel shows its first-run guide.</summary>
    public struct ModelInterfacePanelShowGuideEvent
    {
    }

    public struct OnPlayAllPathStartEvent
    {
    }

    /// <summary>Another view took the selection; the motion-path list lets go of its own.</summary>
    public struct CheckSimMoveViewSelectState
    {
    }
}
