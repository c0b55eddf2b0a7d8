/// <summary>
/// 用于动态变长参数方式
/// </summary>
public delegate void ParameterizedFunctionPointer(params object[] paramiters);
