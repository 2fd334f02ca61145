// Stand-in of the game's account server: answers the five blocking_*.php GETs on 127.0.0.1:PORT, accounts kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

static class Program
{
    class Account { public string Password, UserData; }

    static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();

    static int Main(string[] args)
    {
        int port;
        if (args.Length < 1 || !int.TryParse(args[0], out port)) { Console.Error.WriteLine("usage: GameServer PORT"); return 2; }
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("listening on 127.0.0.1:" + port);
        Console.Out.Flush();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    static void Serve(TcpClient client)
    {
        try
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                stream.ReadTimeout = 10000;
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = reader.ReadLine();
                string line;
                while ((line = reader.ReadLine()) != null && line.Length > 0) { }
                string body;
                int status = Answer(requestLine, out body);
                byte[] content = Encoding.UTF8.GetBytes(body);
                string head = "HTTP/1.1 " + (status == 200 ? "200 OK" : status == 400 ? "400 Bad Request" : "404 Not Found") + "\r\n"
                    + "Content-Type: text/plain\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(content, 0, content.Length);
            }
        }
        catch (Exception e) { Console.WriteLine("connection error: " + e.Message); }
    }

    static int Answer(string requestLine, out string body)
    {
        string[] parts = (requestLine ?? "").Split(' ');
        if (parts.Length < 2) { Console.WriteLine("bad request"); body = "bad request"; return 400; }
        string target = parts[1];
        if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            int slash = target.IndexOf('/', target.IndexOf("//", StringComparison.Ordinal) + 2);
            target = slash < 0 ? "/" : target.Substring(slash);
        }
        int q = target.IndexOf('?');
        string path = q < 0 ? target : target.Substring(0, q);
        Dictionary<string, string> query = ParseQuery(q < 0 ? "" : target.Substring(q + 1));
        string name = Get(query, "account_name"), password = Get(query, "password"), userData = Get(query, "user_data");
        string file = path.Substring(path.LastIndexOf('/') + 1);
        Console.WriteLine(file + " account=" + name);

        lock (accounts)
        {
            Account account;
            accounts.TryGetValue(name, out account);
            bool match = account != null && account.Password == password;
            switch (file)
            {
                case "blocking_check_account.php":
                    body = "new_user=" + (account == null ? "true" : "false");
                    return 200;
                case "blocking_create_account.php":
                    if (account == null) accounts[name] = new Account { Password = password, UserData = userData };
                    body = "account_create=" + (account == null ? "success" : "fail");
                    return 200;
                case "blocking_login.php":
                    body = "login=" + (match ? "success" : "fail");
                    return 200;
                case "blocking_receive_user_data.php":
                    body = "receive_user_data=" + (match ? "success" : "fail") + "\n"
                        + "account_name=" + name + "&user_data=" + (match ? account.UserData : "");
                    return 200;
                case "blocking_send_user_data.php":
                    if (match) account.UserData = userData;
                    body = "send_user_data=" + (match ? "success" : "fail");
                    return 200;
                default:
                    body = "not found";
                    return 404;
            }
        }
    }

    static string Get(Dictionary<string, string> query, string key) { string v; return query.TryGetValue(key, out v) ? v : ""; }

    // Each parameter splits on its first '='; values are percent-decoded, and a literal '+' stays '+'.
    static Dictionary<string, string> ParseQuery(string query)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (string pair in query.Split('&'))
        {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            string key = eq < 0 ? pair : pair.Substring(0, eq);
            result[Uri.UnescapeDataString(key)] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
        }
        return result;
    }
}
