namespace MainInterfaceUI
{
    public delegate void OnPageChange(int page);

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
        // Older names of the input row, as SelectTest asks for it.
        inputField = inputType,
        numType = inputType,
    }
}
