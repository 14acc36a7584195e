/*
 * Defines the editor's hotkey actions and the tool buttons of its top bar. Each hotkey carries a
 * Tool.EnumDescription attribute holding an empty string and a number.
 */
namespace EditorMode
{
    /// <summary>
    /// The attribute numbers run from 31000 to 31015 in member order starting at 主视图_前移动, while 删除
    /// at value 0 takes 31016. So a member's enum value and its attribute number differ by no fixed
    /// offset, and a lookup must read the attribute.
    /// </summary>
    public enum HotKey
    {
        [Tool.EnumDescription("", 31016)]
        删除 = 0,
        [Tool.EnumDescription("", 31000)]
        主视图_前移动 = 1,
        [Tool.EnumDescription("", 31001)]
        主视图_后移动 = 2,
        [Tool.EnumDescription("", 31002)]
        主视图_左移动 = 3,
        [Tool.EnumDescription("", 31003)]
        主视图_右移动 = 4,
        [Tool.EnumDescription("", 31004)]
        主视图_抬升 = 5,
        [Tool.EnumDescription("", 31005)]
        主视图_下降 = 6,
        [Tool.EnumDescription("", 31006)]
        顶视图 = 7,
        [Tool.EnumDescription("", 31007)]
        侧视图 = 8,
        [Tool.EnumDescription("", 31008)]
        三维视图 = 9,
        [Tool.EnumDescription("", 31009)]
        模型旋转 = 10,
        [Tool.EnumDescription("", 31010)]
        文件_全选 = 11,
        [Tool.EnumDescription("", 31011)]
        文件_保存 = 12,
        [Tool.EnumDescription("", 31012)]
        文件_上一步 = 13,
        [Tool.EnumDescription("", 31013)]
        文件_下一步 = 14,
        [Tool.EnumDescription("", 31014)]
        复制 = 15,
        [Tool.EnumDescription("", 31015)]
        拖动复制 = 16,
    }
}

namespace EditorMode.UI
{
    public enum TopToolType
    {
        ClickSelection = 0,
        BoxSelection = 1,
        Translate = 2,
        Rotate = 3,
        Copy = 4,
        Delete = 5,
        /// <summary>
        /// Values 6 to 11 are alignments and 12 to 13 arrangements, so any code that tests a range
        /// of values depends on this order.
        /// </summary>
        LeftAligned = 6,
        CenterVertAligned = 7,
        RightAligned = 8,
        TopAligned = 9,
        CenterHorAligned = 10,
        BottonAligned = 11,
        HorizontallyArrange = 12,
        VerticallyArrange = 13,
        ToolCamraControl = 14,
    }
}
