// Stand-in of the lobby web service (GetLobbyEntries.php, SetLobbyEntries.php) and of the public-IP check
// (checkip.dyndns.org), on MariaDB. It answers on port 8080 as the HTTP proxy that http_proxy names,
// by the Host header and path, so that the scripts' URLs stay as written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

class LobbyServer
{
    const string Database = "Server=127.0.0.1;User ID=lobby;Password=lobby;Database=horror";

    static void Main()
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://*:8080/");
        listener.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            byte[] answer = Encoding.UTF8.GetBytes(Answer(context));
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }

    static string Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        if (request.Url.Host == "checkip.dyndns.org")
            return "<html><head><title>Current IP Check</title></head><body>Current IP Address: " + request.RemoteEndPoint.Address + "</body></html>";
        var form = new Dictionary<string, string>();
        string body = new StreamReader(request.InputStream).ReadToEnd();
        foreach (Match field in Regex.Matches(body, "name=\"?([^\";\r\n]+)\"?.*?\r\n\r\n(.*?)\r\n--", RegexOptions.Singleline))
            form[field.Groups[1].Value] = field.Groups[2].Value;
        try
        {
            using (var connection = new MySqlConnection(Database))
            {
                connection.Open();
                switch (request.Url.AbsolutePath)
                {
                    case "/SetLobbyEntries.php":
                        new MySqlCommand(form["sql"], connection).ExecuteNonQuery();
                        return "1";
                    case "/GetLobbyEntries.php":
                        var rows = new List<string>();
                        using (MySqlDataReader reader = new MySqlCommand("SELECT " + form["sel"] + " FROM " + form["table"], connection).ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var columns = new string[reader.FieldCount];
                                for (int i = 0; i < columns.Length; i++)
                                    columns[i] = reader.GetValue(i).ToString();
                                rows.Add(string.Join("<:>", columns));
                            }
                        }
                        return rows.Count > 0 ? string.Join("<|>", rows) : "0";
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            return "0";
        }
        context.Response.StatusCode = 404;
        return "";
    }
}
