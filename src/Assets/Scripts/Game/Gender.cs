/// <summary>
/// 性别
/// </summary>
public enum Gender
{
    /// <summary>
    /// These numbers equal DCGender's values, so a cast between the two keeps its meaning.
    /// </summary>
    UNKNOW = 0, //未知
    MALE = 1, //男
    FEMALE = 2 //女
}
