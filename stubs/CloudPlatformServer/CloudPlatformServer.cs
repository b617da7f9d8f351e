// Stand-in for the cloud training platform's server, which is not here (its sign-in is not rebuilt):
// a small HTTP server on 127.0.0.1 at the port given on its command line, knowing the users given
// there as NAME:PASSWORD. POST /login answers a known user's info in ResultData's shape, anything
// else a refusal with no user info; POST /experiment starts a record and answers its new id;
// POST /expstep keeps the step's query values under its record id and answers the record's steps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public sealed class CloudPlatformServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
    private readonly List<string> userNames = new List<string>();
    private readonly Dictionary<string, List<Dictionary<string, string>>> records = new Dictionary<string, List<Dictionary<string, string>>>();

    public CloudPlatformServer(int port, IEnumerable<string> users)
    {
        foreach (var user in users)
        {
            string[] parts = user.Split(':', 2);
            passwords[parts[0]] = parts.Length > 1 ? parts[1] : "";
            userNames.Add(parts[0]);
        }
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                lock (records) Handle(context);
            }
        }) { IsBackground = true }.Start();
    }

    private void Handle(HttpListenerContext context)
    {
        var query = context.Request.QueryString;
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        int status = 200;
        string answer;
        switch (context.Request.Url.AbsolutePath)
        {
            case "/login":
                answer = Login(body);
                break;
            case "/experiment":
                string id = (records.Count + 1).ToString();
                records[id] = new List<Dictionary<string, string>>();
                Console.WriteLine("experiment " + id + " started for user " + query["userAutoid"] + ", item " + query["itemID"]);
                answer = id;
                break;
            case "/expstep":
                string recordId = query["recordid"];
                if (recordId == null || !records.TryGetValue(recordId, out var steps))
                {
                    status = 404;
                    answer = JsonSerializer.Serialize(new { error = "没有该实验记录: " + recordId });
                    break;
                }
                steps.Add(query.AllKeys.Where(k => k != null && k != "recordid").ToDictionary(k => k, k => query[k]));
                answer = JsonSerializer.Serialize(new { recordid = recordId, steps }, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
                break;
            default:
                status = 404;
                answer = "not found";
                break;
        }
        byte[] bytes = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json;charset=utf-8";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    /// <summary>The user's info for a known name and password; a refusal without user info otherwise.</summary>
    private string Login(string body)
    {
        string userName = null, password = null;
        try
        {
            using var json = JsonDocument.Parse(body);
            userName = json.RootElement.GetProperty("userName").GetString();
            password = json.RootElement.GetProperty("password").GetString();
        }
        catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException) { }
        if (userName == null || !passwords.TryGetValue(userName, out var known) || known != password)
            return "{\"result\":null}";
        var userInfo = new { id = (userNames.IndexOf(userName) + 1).ToString(), userName };
        return JsonSerializer.Serialize(new { result = new { userInfo } });
    }

    public void Dispose() => listener.Close();

    public static void Main(string[] args)
    {
        if (args.Length == 0 || !int.TryParse(args[0], out int port))
        {
            Console.WriteLine("usage: CloudPlatformServer PORT NAME:PASSWORD [NAME:PASSWORD ...]");
            return;
        }
        using var server = new CloudPlatformServer(port, args.Skip(1));
        server.Start();
        Console.WriteLine("cloud platform stand-in listening on http://127.0.0.1:" + port + "/ with users: " + string.Join(", ", args.Skip(1).Select(u => u.Split(':')[0])));
        Thread.Sleep(Timeout.Infinite);
    }
}
