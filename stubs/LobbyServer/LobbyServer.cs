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
                        // A room's values come as parameters: with its name to publish it, else to delete it.
                        var command = new MySqlCommand(form.ContainsKey("lobbyname")
                            ? "INSERT INTO HorrorLobby (lobbyname, ip, lan, port) VALUES (@lobbyname, @ip, @lan, @port)"
                            : "DELETE FROM HorrorLobby WHERE ip = @ip AND port = @port", connection);
                        foreach (var field in form)
                            command.Parameters.AddWithValue("@" + field.Key, field.Value);
                        command.ExecuteNonQuery();
                        return "1";
                    case "/GetLobbyEntries.php":
                        var rows = new List<string>();
                        string selection = string.Join(", ", Array.ConvertAll(form["sel"].Split(','), column => Quote(column.Trim())));
                        using (MySqlDataReader reader = new MySqlCommand("SELECT " + selection + " FROM " + Quote(form["table"]), connection).ExecuteReader())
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

    // A column or table name, quoted so that it stays one name.
    static string Quote(string name)
    {
        return "`" + name.Replace("`", "``") + "`";
    }
}
