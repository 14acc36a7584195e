/// <summary>
/// Holds the name used both as the label text and as the sprite key in the atlas.
/// </summary>
public class PalletCellData
{
    ///<summary>
    /// 料盘名称
    /// </summary>
    public string palletName;
}
