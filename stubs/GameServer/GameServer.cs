// Stand-in for the game's HTTP server: currentTime, getrank, sendrank and modifyname, scores kept in memory per device id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public class GameServer
{
    class Player
    {
        public string id;
        public string name;
        public int image_id;
        public int score;
    }

    // Players in arrival order; ranking is by score, highest first (ties keep arrival order).
    readonly List<Player> players = new List<Player>();
    HttpListener listener;

    public void Start(int port)
    {
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop()
    {
        listener.Close();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; } // stopped
            string body = Answer(ctx.Request.RawUrl);
            HttpListenerResponse rsp = ctx.Response;
            if (body == null)
                rsp.StatusCode = 404;
            else
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                rsp.ContentType = "application/json; charset=utf-8";
                rsp.ContentLength64 = bytes.Length;
                rsp.OutputStream.Write(bytes, 0, bytes.Length);
            }
            rsp.Close();
        }
    }

    // One request, served one at a time: the path is the action, the query its arguments.
    string Answer(string rawUrl)
    {
        int q = rawUrl.IndexOf('?');
        string path = q < 0 ? rawUrl : rawUrl.Substring(0, q);
        Dictionary<string, string> query = ParseQuery(q < 0 ? "" : rawUrl.Substring(q + 1));
        string id = Arg(query, "id");
        switch (path)
        {
            case "/currentTime":
                return JsonSerializer.Serialize(new { time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            case "/getrank":
                return RankReply(id);
            case "/sendrank":
            {
                Player p = Find(id);
                if (p == null)
                {
                    p = new Player { id = id };
                    players.Add(p);
                }
                p.score = ArgInt(query, "score");
                p.name = Arg(query, "name");
                p.image_id = ArgInt(query, "image_id");
                return RankReply(id);
            }
            case "/modifyname":
            {
                Player p = Find(id);
                if (p != null)
                {
                    p.name = Arg(query, "name");
                    p.image_id = ArgInt(query, "image_id");
                }
                return JsonSerializer.Serialize(new { status_code = p != null ? 104 : 105 });
            }
        }
        return null;
    }

    // status_code 101: in the top 10, 102: ranked lower, 103: not ranked.
    // data: the top 30 when the player is in it or unranked, otherwise the top 10 and the player's neighbours.
    string RankReply(string id)
    {
        List<Player> ranked = players.OrderByDescending(p => p.score).ToList();
        int rank = ranked.FindIndex(p => p.id == id) + 1;
        var rows = new List<object>();
        for (int i = 0; i < ranked.Count; i++)
        {
            int r = i + 1;
            bool shown = rank == 0 || rank <= 30 ? r <= 30 : r <= 10 || Math.Abs(r - rank) <= 5;
            if (shown)
                rows.Add(new { name = ranked[i].name, device_id = ranked[i].id, score = ranked[i].score, image_id = ranked[i].image_id, rank = r });
        }
        int status = rank == 0 ? 103 : rank <= 10 ? 101 : 102;
        return JsonSerializer.Serialize(new { status_code = status, rank = rank, data = rows });
    }

    Player Find(string id)
    {
        return players.FirstOrDefault(p => p.id == id);
    }

    static string Arg(Dictionary<string, string> query, string key)
    {
        string v;
        return query.TryGetValue(key, out v) ? v : "";
    }

    static int ArgInt(Dictionary<string, string> query, string key)
    {
        int v;
        int.TryParse(Arg(query, key), out v);
        return v;
    }

    // Values may come percent-escaped (UTF-8) or raw; '+' is kept as it is.
    static Dictionary<string, string> ParseQuery(string query)
    {
        // The listener reads the request line byte by byte: raw UTF-8 arrives as one char per byte.
        if (query.All(c => c <= 0xFF))
            query = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(query));
        var result = new Dictionary<string, string>();
        foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            string value = eq < 0 ? "" : pair.Substring(eq + 1);
            result[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value);
        }
        return result;
    }
}
