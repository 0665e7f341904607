/*
 * In-process HTTP server on a free loopback port that stands in for Mercado Pago in Form2Testes. A
 * background loop answers each request from public fields set by the test and records what the app
 * sent. A POST to /checkout/preferences stores its Authorization header and JSON body and is
 * answered with StatusPreferencia. Every other request is treated as a payment search and answered
 * from StatusPagamento. Dispose closes the listener, which ends the loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace WebApp.Tests
{
    // Mercado Pago de mentira, só para os testes: responde o que cada teste manda (inclusive "approved").
    public sealed class MercadoPagoFalso : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly string Url;
        public int StatusPreferencia = 201;
        public string StatusPagamento;  // null: nenhum pagamento; "falha": a busca responde 500
        public string Autorizacao;
        public JObject Preferencia;

        public MercadoPagoFalso()
        {
            // Port 0 lets the OS pick a free port. The TcpListener is stopped at once so that
            // HttpListener can take that port.
            var livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)livre.LocalEndpoint).Port}/";
            livre.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Atender);
        }

        private async Task Atender()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // Closing the listener makes GetContextAsync throw, and the loop then returns.
                try { ctx = await _listener.GetContextAsync(); } catch (Exception) { return; }

                int status = 200;
                string corpo;
                if (ctx.Request.HttpMethod == "POST" && ctx.Request.Url.AbsolutePath == "/checkout/preferences")
                {
                    Autorizacao = ctx.Request.Headers["Authorization"];
                    Preferencia = JObject.Parse(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                    status = StatusPreferencia;
                    // Only 201 gets an init_point. Any other status gets a "message" field, which
                    // CriarPreferencia puts into its exception text.
                    corpo = status == 201 ? "{\"id\":\"1\",\"init_point\":\"" + Url + "checkout/1\"}" : "{\"message\":\"falha no teste\"}";
                }
                else if (StatusPagamento == "falha")
                {
                    status = 500;
                    corpo = "{\"message\":\"falha no teste\"}";
                }
                else
                {
                    // Each result holds only a status, the one field ConsultarStatusPagamento
                    // reads.
                    corpo = StatusPagamento == null ? "{\"results\":[]}" : "{\"results\":[{\"status\":\"" + StatusPagamento + "\"}]}";
                }

                byte[] bytes = Encoding.UTF8.GetBytes(corpo);
                ctx.Response.StatusCode = status;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
