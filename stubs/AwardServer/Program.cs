// Stands in for the game's award (redeem-code) server. Listens on http://127.0.0.1:<port>/ and answers
// GET ...?code=<code>&device=<id> with "0#<awards>" for a code in the codes file, "-1#unknown code"
// for any other. Usage: AwardServer [port] [codes file]; defaults 5280 and codes.txt beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

class Program
{
    static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5280;
        string codesFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "codes.txt");
        Dictionary<string, string> codes = ReadCodes(codesFile);

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        listener.Start();
        Console.WriteLine("award server on 127.0.0.1:{0}, {1} codes from {2}", port, codes.Count, codesFile);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string code = context.Request.QueryString["code"];
            string awards;
            string answer = code != null && codes.TryGetValue(code, out awards) ? "0#" + awards : "-1#unknown code";
            Console.WriteLine("code {0} from {1}: {2}", code, context.Request.QueryString["device"], answer);
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    /// <summary>
    /// One code a line: the code, whitespace, its awards; '#' starts a comment line.
    /// </summary>
    static Dictionary<string, string> ReadCodes(string path)
    {
        Dictionary<string, string> codes = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(path))
        {
            string text = line.Trim();
            if (text.Length == 0 || text.StartsWith("#"))
                continue;
            string[] parts = text.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
                codes[parts[0]] = parts[1].Trim();
        }
        return codes;
    }
}
