// Stand-in for the HTTP text-message gateway the Outlook add-in (part 002) sends transfer passwords
// through (SmsGatewaySettings). It takes GET or POST requests on any path on 127.0.0.1, with the
// parameters in the query, a form body or a JSON object body; it needs "to" and "text". Each
// message it "sends" is a file in its outbox folder. Answers JSON: {"status":"OK","id":..} or
// {"status":"ERROR","error":..}. Start: mono SmsGatewayStandIn.exe <port> <outbox folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace SmsGatewayStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: mono SmsGatewayStandIn.exe <port> <outbox folder>");
                Environment.ExitCode = 2;
                return;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("SMS gateway stand-in on http://127.0.0.1:" + port + "/, outbox " + Path.GetFullPath(args[1]));
            while (true) Handle(listener.GetContext(), args[1]);
        }

        public static void Handle(HttpListenerContext context, string outbox)
        {
            var parameters = new Dictionary<string, string>();
            var query = context.Request.QueryString;
            foreach (string key in query.AllKeys.Where(k => k != null)) parameters[key] = query[key];
            string body = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding).ReadToEnd();
            if (body.TrimStart().StartsWith("{"))
                foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, string>>(body)) parameters[pair.Key] = pair.Value;
            else if (body.Length > 0)
            {
                var form = HttpUtility.ParseQueryString(body, context.Request.ContentEncoding);
                foreach (string key in form.AllKeys.Where(k => k != null)) parameters[key] = form[key];
            }

            object answer;
            string missing = new[] { "to", "text" }.FirstOrDefault(k => string.IsNullOrEmpty(parameters.ContainsKey(k) ? parameters[k] : null));
            if (missing != null)
            {
                context.Response.StatusCode = 400;
                answer = new { status = "ERROR", error = "missing parameter '" + missing + "'" };
            }
            else
            {
                Directory.CreateDirectory(outbox);
                string id = DateTime.UtcNow.Ticks.ToString();
                File.WriteAllText(Path.Combine(outbox, id + ".txt"), string.Join("\n", parameters.Select(p => p.Key + ": " + p.Value)));
                answer = new { status = "OK", id };
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
