// Stand-in do Mercado Pago (serviço de cobrança que não se alcança aqui): NÃO é o Mercado Pago e não cobra nada.
// Serve em 127.0.0.1, na porta dada na linha de comando, só o que src/MercadoPagoService.cs chama:
//   POST /checkout/preferences, a página de checkout que ela devolve e GET /v1/payments/search.
// Abrir a página de checkout registra um pagamento "pending"; nenhum pagamento fica "approved".
// Uso: dotnet run --project stubs/MercadoPagoStub -- 5055
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

int porta = int.Parse(args[0]);
string baseUrl = $"http://127.0.0.1:{porta}";
var preferencias = new Dictionary<string, JsonNode>();
var pagamentos = new List<JsonObject>(); // o mais novo primeiro

var listener = new HttpListener();
listener.Prefixes.Add(baseUrl + "/");
listener.Start();
Console.WriteLine($"Stand-in do Mercado Pago em {baseUrl}");

while (true)
{
    HttpListenerContext ctx = listener.GetContext();
    try
    {
        Atender(ctx.Request, ctx.Response);
    }
    catch (Exception ex)
    {
        Responder(ctx.Response, 400, new JsonObject { ["message"] = ex.Message }.ToJsonString());
    }
}

void Atender(HttpListenerRequest req, HttpListenerResponse resp)
{
    string caminho = req.Url!.AbsolutePath;
    Console.WriteLine($"{req.HttpMethod} {req.Url.PathAndQuery}");

    if (caminho.StartsWith("/checkout/pagar/") && req.HttpMethod == "GET")
    {
        string id = caminho.Substring("/checkout/pagar/".Length);
        if (!preferencias.TryGetValue(id, out JsonNode? pref))
        {
            Responder(resp, 404, "<html><body>Checkout não encontrado</body></html>", "text/html");
            return;
        }
        JsonNode item = pref["items"]![0]!;
        pagamentos.Insert(0, new JsonObject
        {
            ["id"] = pagamentos.Count + 1,
            ["status"] = "pending",
            ["external_reference"] = pref["external_reference"]?.GetValue<string>(),
            ["transaction_amount"] = item["unit_price"]?.DeepClone(),
            ["date_created"] = DateTime.UtcNow.ToString("o"),
        });
        Responder(resp, 200, $"<html><body><h1>Checkout (stand-in)</h1><p>{WebUtility.HtmlEncode(item["title"]?.ToString())}: " +
            $"{item["currency_id"]} {item["unit_price"]}</p><p>Pagamento pendente. Este stand-in não cobra nada.</p></body></html>", "text/html");
        return;
    }

    string autorizacao = req.Headers["Authorization"] ?? "";
    // Any non-empty Bearer token is accepted here, while the real API answers 401 to tokens it
    // does not know.
    if (!autorizacao.StartsWith("Bearer ") || autorizacao.Trim() == "Bearer")
    {
        Responder(resp, 401, "{\"message\":\"unauthorized\",\"status\":401}");
        return;
    }

    if (caminho == "/checkout/preferences" && req.HttpMethod == "POST")
    {
        JsonNode pref = JsonNode.Parse(new StreamReader(req.InputStream).ReadToEnd())!;
        if (pref["items"] is not JsonArray { Count: > 0 })
            throw new Exception("items é obrigatório");
        string id = Guid.NewGuid().ToString("N");
        preferencias[id] = pref;
        Responder(resp, 201, new JsonObject { ["id"] = id, ["init_point"] = $"{baseUrl}/checkout/pagar/{id}" }.ToJsonString());
    }
    else if (caminho == "/v1/payments/search" && req.HttpMethod == "GET")
    {
        string? referencia = req.QueryString["external_reference"];
        // Sort and criteria are ignored, so results keep the list's newest-first order whatever
        // the query asks.
        var resultados = new JsonArray(pagamentos.Where(p => p["external_reference"]?.GetValue<string>() == referencia)
            .Select(p => (JsonNode)p.DeepClone()).ToArray());
        Responder(resp, 200, new JsonObject { ["results"] = resultados }.ToJsonString());
    }
    else
    {
        Responder(resp, 404, "{\"message\":\"not found\",\"status\":404}");
    }
}

void Responder(HttpListenerResponse resp, int status, string corpo, string tipo = "application/json")
{
    byte[] bytes = Encoding.UTF8.GetBytes(corpo);
    resp.StatusCode = status;
    resp.ContentType = tipo + "; charset=utf-8";
    resp.ContentLength64 = bytes.Length;
    resp.OutputStream.Write(bytes);
    resp.Close();
}
