using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CodeTitans.JSon;

/// <summary>
/// HTTP会话: 请求逐个以GET发出, 应答在主循环(协程)里分派给处理
/// </summary>
public class HttpSession : Singleton<HttpSession>
{
    // 服务器地址, 以'/'结尾, 启动时设置
    public string BaseUrl;

    private static readonly HttpClient client_ = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

    private Queue<HttpPacketBase> queue_ = new Queue<HttpPacketBase>();
    private bool sending_;
    private HttpDispatch dispatch_;

    public HttpSession()
    {
        dispatch_ = new HttpDispatchFactory().Create(this);
    }

    public void Send(HttpPacketBase req)
    {
        queue_.Enqueue(req);
        if (!sending_)
        {
            sending_ = true;
            Framework.Instance.StartCoroutine(SendQueue());
        }
    }

    private IEnumerator SendQueue()
    {
        while (queue_.Count > 0)
        {
            HttpPacketBase req = queue_.Dequeue();
            string url = BaseUrl + req.action_ + req.GetRequire();
            Task<string> task = Get(url);
            while (!task.IsCompleted)
            {
                yield return null;
            }
            Receive(req, url, task);
        }
        sending_ = false;
    }

    private static async Task<string> Get(string url)
    {
        using (HttpResponseMessage rsp = await client_.GetAsync(url).ConfigureAwait(false))
        {
            rsp.EnsureSuccessStatusCode();
            return await rsp.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }

    // 出错(网络, 超时, 应答有误)时只记日志并关闭等待框, 不调用处理
    private void Receive(HttpPacketBase req, string url, Task<string> task)
    {
        try
        {
            if (task.Status != TaskStatus.RanToCompletion)
            {
                Exception e = task.Exception != null ? task.Exception.GetBaseException() : null;
                Logger.Error("http " + url + " failed: " + (e != null ? e.Message : "timeout"));
                BusyWindow.Instance.Close();
                return;
            }
            IJSonObject json = new JSonReader().ReadAsJSonObject(task.Result);
            dispatch_.Dispatch(req.action_, json);
        }
        catch (Exception e)
        {
            Logger.Error("http " + url + " bad reply: " + e.Message);
            BusyWindow.Instance.Close();
        }
    }
}
