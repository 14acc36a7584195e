/// <summary>
/// 人员的性别
/// </summary>
public enum Gender
{
    男 = 0,
    女 = 1,
}

/// <summary>
/// Holds one account's user name, password, name, gender and phone; every field but gender is a
/// string.
/// </summary>
public struct Permission
{
    public string userName;
    public string passWord;
    public string name;
    public Gender gender;
    public string phone;
}
