/// <summary>
/// Language-table IDs of the tips shown after project and scene operations.
/// </summary>
public enum MsgTipCode
{
    RenameSuccessful = 20170,
    DeletedSuccessfully = 20171,
    DeletedFailed = 20172,
    SceneNameAlreadyExists = 20173,
    ProjectNameAlreadyExists = 20174,
    NameCannotBeEmpty = 20175,
}
