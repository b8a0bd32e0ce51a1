// Stand-in for the game's cash-flow web service, the server that checks a Google order. It is not
// that server: it listens on the loopback address its starter gives and answers "8" for an order
// (purchase json) it has seen before, else "1".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public sealed class CashFlowServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly HashSet<string> seen = new HashSet<string>();

    /// <param name="prefix">A loopback address such as http://127.0.0.1:5000/</param>
    public CashFlowServer(string prefix)
    {
        listener.Prefixes.Add(prefix);
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            string order = HttpUtility.ParseQueryString(body)["purchaseData"] ?? string.Empty;
            byte[] answer = Encoding.UTF8.GetBytes(seen.Add(order) ? "1" : "8");
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
