/// <summary>
/// 游戏的HTTP分派: 注册四个请求的工厂和处理
/// </summary>
public class HttpDispatchFactory : IHttpDispatchFactory
{
    public HttpDispatch Create(HttpSession session)
    {
        HttpDispatch dispatch = new HttpDispatch();
        dispatch.Register(new SyncTimePktFactory(), new SyncTimeHandle());
        dispatch.Register(new GetRankInfoPktFactory(), new GetRankInfoHandle());
        dispatch.Register(new SendScorePktFactory(), new SendScoreHandle());
        dispatch.Register(new ModifyNamePktFactory(), new ModifyNameHandle());
        return dispatch;
    }
}
