// Stands in for the game's song CDN (AWS) and the dreamlo leaderboard web service, on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class SongServer
{
    readonly int port;
    readonly string folder;
    readonly HttpListener listener = new HttpListener();
    /// <summary>
    /// Scores live only in memory, seeded from Scores.txt, and are lost when the process ends,
    /// unlike the web service, which keeps them.
    /// </summary>
    readonly Dictionary<string, (string name, int score)> scores = new Dictionary<string, (string, int)>();

    public SongServer(int port, string folder)
    {
        this.port = port;
        this.folder = Path.GetFullPath(folder);
        listener.Prefixes.Add(Url);
        string seed = Path.Combine(this.folder, "Scores.txt");
        if (File.Exists(seed))
        {
            foreach (string line in File.ReadAllLines(seed))
            {
                string[] p = line.Split('|');
                if (p.Length == 3 && int.TryParse(p[1], out int s))
                {
                    AddScore(p[0], s, p[2]);
                }
            }
        }
    }

    public string Url => "http://127.0.0.1:" + port + "/";

    public void Start()
    {
        listener.Start();
        new Thread(Loop) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    void Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Handle(context));
        }
    }

    void Handle(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        try
        {
            // Raw path keeps %2F and '+' as sent; segments are decoded one by one.
            string[] parts = context.Request.RawUrl.Split('?')[0].Trim('/').Split('/');
            byte[] body = parts.Length >= 3 && parts[0] == "lb" ? Leaderboard(parts) : ReadFile(parts);
            if (body == null)
            {
                response.StatusCode = 404;
                body = Encoding.UTF8.GetBytes("Not found");
            }
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
        catch (Exception e)
        {
            Console.WriteLine("SongServer: " + e.Message);
        }
        finally
        {
            response.Close();
        }
    }

    byte[] ReadFile(string[] parts)
    {
        string[] names = parts.Select(WebUtility.UrlDecode).ToArray();
        if (names.Any(p => p.Length == 0 || p == ".." || p.Contains('/') || p.Contains('\\')))
        {
            return null;
        }
        string path = Path.Combine(folder, Path.Combine(names));
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    // /lb/CODE/add-pipe/NAME/SCORE/ID, /lb/CODE/pipe/N, /lb/CODE/pipe-get/NAME; any code is accepted.
    byte[] Leaderboard(string[] parts)
    {
        string[] args = parts.Skip(3).Select(WebUtility.UrlDecode).ToArray();
        string text = null;
        lock (scores)
        {
            if (parts[2] == "add-pipe" && args.Length == 3 && int.TryParse(args[1], out int score))
            {
                AddScore(args[0], score, args[2]);
                text = "OK";
            }
            else if (parts[2] == "pipe")
            {
                int n = args.Length > 0 && int.TryParse(args[0], out int count) ? count : scores.Count;
                text = string.Join("\n", Ranked().Take(n).Select(Line));
            }
            else if (parts[2] == "pipe-get" && args.Length == 1)
            {
                text = string.Join("\n", Ranked().Where(e => e.Value.name == args[0]).Take(1).Select(Line));
            }
        }
        return text == null ? null : Encoding.UTF8.GetBytes(text);
    }

    void AddScore(string name, int score, string id)
    {
        name = name.Replace("|", "").Replace("\n", " ").Trim();
        if (!scores.TryGetValue(id, out var old) || score > old.score)
        {
            scores[id] = (name, score);
        }
    }

    IEnumerable<KeyValuePair<string, (string name, int score)>> Ranked()
    {
        return scores.OrderByDescending(e => e.Value.score).ToList();
    }

    static string Line(KeyValuePair<string, (string name, int score)> e)
    {
        return e.Value.name + "|" + e.Value.score + "|" + e.Key;
    }

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "Catalogue");
        SongServer server = new SongServer(port, folder);
        server.Start();
        Console.WriteLine(server.Url);
        ManualResetEvent quit = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) =>
        {
            e.Cancel = true;
            quit.Set();
        };
        // An interactive console ends on end of input; a redirected one runs until killed.
        if (!Console.IsInputRedirected)
        {
            new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                quit.Set();
            }) { IsBackground = true }.Start();
        }
        quit.WaitOne();
        server.Stop();
    }
}
