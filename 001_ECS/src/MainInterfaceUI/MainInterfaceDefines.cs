namespace MainInterfaceUI
{
    public delegate void OnPageChange(int page);

    public enum PopType
    {
        logW = 0,
        logB = 1,
        warning = 2,
        error = 3,
        custom = 4,
    }

    public enum SortOrder
    {
        修改时间 = 0,
        场景类型 = 1,
        场景名 = 2,
    }

    public enum _UIEditorItemType
    {
        textType = 0,
        inputType = 1,
        selesctType = 2,
        boolType = 3,
        colorType = 4,
    }
}
