/// <summary>
/// 用于动态增加的任务回调
/// </summary>
public delegate void FunctionPointer();
