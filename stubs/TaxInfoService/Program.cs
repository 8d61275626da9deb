// Stand-in for the tax information server that the economic code lookup asks; the real one
// cannot be reached here. It answers
// GET /Tax/v1/api/v1/TaxMemory/GetEconomicCodeInformation?econumber=N from taxpayers.txt, made-up
// taxpayers one a line (economic number, national ID, Persian title): a held number gets its
// line as text/plain, any other an empty body, and a request without econumber 400.
// Usage: TaxInfoService [prefix], the prefix defaulting to http://127.0.0.1:5080/.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
var taxpayers = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "taxpayers.txt"), Encoding.UTF8)
    .Select(line => line.Trim())
    .Where(line => line != "")
    .ToDictionary(line => line.Split(' ')[0]);

using var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"TaxInfoService listening on {prefix}");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    HttpListenerRequest request = context.Request;
    HttpListenerResponse response = context.Response;
    string econumber = request.QueryString["econumber"];
    if (request.HttpMethod != "GET" || request.Url.AbsolutePath != "/Tax/v1/api/v1/TaxMemory/GetEconomicCodeInformation")
    {
        response.StatusCode = 404;
    }
    else if (string.IsNullOrEmpty(econumber))
    {
        response.StatusCode = 400;
    }
    else
    {
        taxpayers.TryGetValue(econumber, out string line);
        byte[] body = Encoding.UTF8.GetBytes(line ?? "");
        response.ContentType = "text/plain; charset=utf-8";
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body);
    }
    response.Close();
}
