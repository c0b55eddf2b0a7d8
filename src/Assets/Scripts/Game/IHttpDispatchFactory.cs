/// <summary>
/// HTTP分派工厂方法接口
/// </summary>
public interface IHttpDispatchFactory
{
	/// <summary>
	/// Implementations choose which HttpDispatch to build for the given session.
	/// </summary>
	HttpDispatch Create(HttpSession session);
}
