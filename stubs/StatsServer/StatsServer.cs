// Stand-in for the game's online stats and leaderboard server (the real one cannot be had here).
// It listens on 127.0.0.1 and answers the requests that Database.cs, GameStats.cs and Highscores.cs make,
// from what was posted to it; it keeps everything in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

public class StatsServer
{
    public const int BoardSize = 1000;   // Highscores.m_maxHighScores: a full board has this many rows

    public class Score { public string name, deviceId; public int gameId, score; public float time; }

    // A plain TCP listener: the game's requests keep their own Host header (stats.example ...), which HttpListener rejects.
    readonly TcpListener listener;
    readonly string secret;
    int lastGameId;
    public readonly Dictionary<int, NameValueCollection> Games = new Dictionary<int, NameValueCollection>();
    public readonly List<NameValueCollection> Convoys = new List<NameValueCollection>();
    public readonly Dictionary<string, List<Score>> Boards = new Dictionary<string, List<Score>>();

    public StatsServer(int port, string secret)
    {
        this.secret = secret;
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    // The port it listens on (a free one when constructed with 0).
    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : int.Parse(Environment.GetEnvironmentVariable("STATS_PORT") ?? "8123");
        StatsServer server = new StatsServer(port, args.Length > 1 ? args[1] : "YOUR_SECRET_KEY");
        server.Start();
        Console.WriteLine("stats server on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(() => {
            while (true) {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
                using (client)
                using (NetworkStream stream = client.GetStream()) {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }   // headers
                    string reply;
                    int status = 200;
                    try {
                        Uri url = new Uri("http://127.0.0.1" + request[1]);
                        reply = Answer(url.AbsolutePath, HttpUtility.ParseQueryString(url.Query));
                    }
                    catch (Exception e) { status = 400; reply = e.Message; }
                    Console.WriteLine(status + " " + (request.Length > 1 ? request[1] : "") + " -> " + reply);
                    byte[] body = Encoding.UTF8.GetBytes(reply);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Bad Request") +
                        "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop() { listener.Stop(); }

    // One request: its path and query; returns the reply's text, throws on a bad request.
    public string Answer(string path, NameValueCollection q)
    {
        lock (this) {
            string page = path.Substring(path.LastIndexOf('/') + 1);
            if (page == "checkconnection.php")
                return "ok";
            if (page == "gethighscores5.php")
                return Page(Board(q), int.Parse(q["start"]), int.Parse(q["count"]));
            if (page != "addstats3.php")
                throw new ArgumentException("unknown page " + page);
            if (q["key"] != Md5(q["deviceid"] + secret))
                throw new ArgumentException("bad key");
            switch (q["mode"]) {
            case "game":
                Games[++lastGameId] = q;
                return lastGameId.ToString();
            case "convoy":
                Convoys.Add(q);
                return "ok";
            case "highscore":
                return AddScore(q).ToString();
            case "getminscore":
                List<Score> board = Board(q);
                return board.Count < BoardSize ? "0" : board[BoardSize - 1].score.ToString();
            case "insert":
                return "ok";
            }
            throw new ArgumentException("unknown mode " + q["mode"]);
        }
    }

    List<Score> Board(NameValueCollection q)
    {
        string name = q["gametype"] + "/" + q["gameindex"] + "/" + q["difficulty"];
        List<Score> board;
        if (!Boards.TryGetValue(name, out board))
            Boards[name] = board = new List<Score>();
        return board;
    }

    // Stores the score in its board (patrols by score, highest first; challenges by time, lowest first); returns its rank.
    int AddScore(NameValueCollection q)
    {
        Score s = new Score { name = q["playername"], deviceId = q["deviceid"], gameId = int.Parse(q["gameid"]),
            score = int.Parse(q["score"]), time = float.Parse(q["time"].Replace(',', '.'), CultureInfo.InvariantCulture) };
        List<Score> board = Board(q);
        bool byTime = q["gameindex"] != "0";
        int rank = board.Count(o => byTime ? o.time <= s.time : o.score >= s.score);
        board.Insert(rank, s);
        return rank + 1;
    }

    // Rows start..start+count-1 as the JSON array that Highscores.GetLeaderboardScores parses.
    static string Page(List<Score> board, int start, int count)
    {
        return "[" + string.Join(",", board.Skip(start).Take(count).Select(s => "[" + Json(s.name) + ",\"\"," + s.score + "," +
            Json(s.deviceId) + "," + s.gameId + "," + s.time.ToString("0.###", CultureInfo.InvariantCulture) + "]")) + "]";
    }

    static string Json(string s)
    {
        if (s == null) return "null";
        StringBuilder b = new StringBuilder("\"");
        foreach (char c in s)
            if (c == '"' || c == '\\') b.Append('\\').Append(c);
            else if (c < ' ') b.AppendFormat("\\u{0:x4}", (int)c);
            else b.Append(c);
        return b.Append('"').ToString();
    }

    static string Md5(string s)
    {
        using (MD5 md5 = MD5.Create())
            return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(s ?? "")).Select(b => b.ToString("x2")));
    }
}
