// Stand-in for the two sites the car registration lookup reads: the public vehicle register (start
// page, plate search, engine tab) and the plate site's search for a replacement plate. Its pages are
// written from what CarRegistrationService parses, from a data file of vehicles.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace VehicleRegister
{
    /// <summary>
    /// Serves both sites on 127.0.0.1:port. The data file holds one vehicle a line, fields split by ';':
    /// plate; model year; first registration (dd-MM-yyyy); make, model, variant; type approval number;
    /// EF type approval number; engine power in kW; and optionally a replacement plate. The register
    /// knows a plate whose line has a make/model text; the plate site knows each line's replacement.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private const string RegisterPath = "/dmr-front/appmanager/skat/dmr";
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string[]> _vehicles;
        private readonly ConcurrentDictionary<string, Session> _sessions = new ConcurrentDictionary<string, Session>();

        /// <summary>One browser session, by its cookie: the form token it was given and the plate it last searched.</summary>
        private sealed class Session
        {
            public string FormToken;
            public string Plate;
        }

        public Server(int port, string dataFile)
        {
            _vehicles = File.ReadAllLines(dataFile).Where(l => l.Trim().Length > 0)
                .Select(l => l.Split(';').Select(f => f.Trim()).Concat(Enumerable.Repeat("", 8)).Take(8).ToArray())
                .ToDictionary(f => f[0], StringComparer.OrdinalIgnoreCase);
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();

        private void Accept()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var status = 200;
            string body;
            Session session = null;
            var sessionId = request.Cookies["JSESSIONID"]?.Value;
            if (sessionId != null) _sessions.TryGetValue(sessionId, out session);

            if (request.Url.AbsolutePath == "/ajax/soeg.html")
            {
                response.ContentType = "application/json";
                body = Replacement(request.QueryString["skriv"]);
            }
            else if (request.Url.AbsolutePath != RegisterPath)
            {
                status = 404;
                body = "";
            }
            else if (request.HttpMethod == "POST")
            {
                var form = Form(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
                if (session == null || !form.TryGetValue("dmrFormToken", out var token) || token != session.FormToken)
                {
                    status = 403;
                    body = "";
                }
                else
                {
                    form.TryGetValue("kerne_vis_koeretoej{actionForm.soegeord}", out session.Plate);
                    body = VehiclePage(Known(session.Plate));
                }
            }
            else if (request.QueryString["kerne_vis_koeretoejdmr_tabset_tab"] == "1")
            {
                var vehicle = Known(session?.Plate);
                body = Page(vehicle == null ? NotFound() : Row("Største effekt i kW", vehicle[6]));
            }
            else
            {
                sessionId = Guid.NewGuid().ToString("N");
                var formToken = Guid.NewGuid().ToString("N");
                _sessions[sessionId] = new Session { FormToken = formToken };
                response.AddHeader("Set-Cookie", $"JSESSIONID={sessionId}; Path=/");
                body = Page($"<form method=\"post\" action=\"{RegisterPath}\"><input type=\"hidden\" name=\"dmrFormToken\" value=\"{formToken}\">" +
                            "<label>Registreringsnummer</label><input name=\"kerne_vis_koeretoej{actionForm.soegeord}\"></form>");
            }

            if (response.ContentType == null) response.ContentType = "text/html; charset=utf-8";
            response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(body);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private string[] Vehicle(string plate) =>
            plate != null && _vehicles.TryGetValue(plate.Trim(), out var vehicle) ? vehicle : null;

        // The register knows a vehicle whose line has a make/model text.
        private string[] Known(string plate)
        {
            var vehicle = Vehicle(plate);
            return vehicle?[3].Length > 0 ? vehicle : null;
        }

        private string Replacement(string plate)
        {
            var replacement = Vehicle(plate)?[7] ?? "";
            return replacement.Length == 0
                ? "{\"status\":[]}"
                : "{\"status\":[{\"status_code\":3,\"status_msg\":\"Ny plade\",\"status_title\":\"<a href=\\\"/?regnr=" + replacement + "\\\">" + replacement + "</a>\"}]}";
        }

        private static string VehiclePage(string[] vehicle) =>
            Page(vehicle == null ? NotFound()
                : Row("Registreringsnummer", vehicle[0]) + Row("Model-år", vehicle[1]) + Row("Første registreringsdato", vehicle[2]) +
                  Row("Mærke, Model, Variant", vehicle[3]) + Row("Typeanmeldelses-/Typegodkendelsesnr.", vehicle[4]) +
                  Row("EF-Type-godkendelsenr.", vehicle[5]));

        private static string NotFound() => Row("Registreringsnummer", "Intet køretøj fundet");

        // The parser reads a field's value as the span beside its label, under the label's parent or grandparent.
        private static string Row(string label, string value) =>
            $"<div class=\"row\"><div><label>{WebUtility.HtmlEncode(label)}:</label><span>{WebUtility.HtmlEncode(value)}</span></div></div>";

        private static string Page(string content) =>
            "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Køretøj</title></head><body>" + content + "</body></html>";

        private static Dictionary<string, string> Form(string body) =>
            body.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .GroupBy(p => Decode(p[0])).ToDictionary(g => g.Key, g => Decode(g.First()[1]));

        private static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
