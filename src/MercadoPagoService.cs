/*
 * Wraps two Mercado Pago REST calls behind one HttpClient that sends the access token as a Bearer
 * header. CriarPreferencia posts a one-item BRL preference tagged with an external reference and
 * returns its checkout URL (init_point). ConsultarStatusPagamento searches payments by that same
 * reference and returns the newest one's status. The base URL comes from MERCADOPAGO_API_URL when
 * it is set. Creation failures throw with the API's message, while status lookups never throw and
 * return "error" or "not_found" instead of a status.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApp
{
    public class MercadoPagoService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Kept without a trailing slash, because the paths appended below start with their own
        /// "/".
        /// </summary>
        private readonly string _apiUrl;

        public MercadoPagoService(string accessToken)
        {
            // MERCADOPAGO_API_URL aponta o serviço para outro endereço (testes e stubs/)
            _apiUrl = (Environment.GetEnvironmentVariable("MERCADOPAGO_API_URL") ?? "https://api.mercadopago.com").TrimEnd('/');
            _http = new HttpClient();
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        public async Task<string> CriarPreferencia(string externalReference, decimal valor)
        {
            var preferencia = new
            {
                items = new[] { new { title = "Chave de Registro", quantity = 1, currency_id = "BRL", unit_price = valor } },
                external_reference = externalReference
            };
            var conteudo = new StringContent(JsonConvert.SerializeObject(preferencia), Encoding.UTF8, "application/json");
            HttpResponseMessage resposta = await _http.PostAsync(_apiUrl + "/checkout/preferences", conteudo);
            string corpo = await resposta.Content.ReadAsStringAsync();

            if (!resposta.IsSuccessStatusCode)
            {
                string mensagem = corpo;
                // The JSON "message" is used when the error body parses and has one. A body that
                // is not a JSON object makes Parse throw JsonException, and then the raw body is
                // kept.
                try { mensagem = (string)JObject.Parse(corpo)["message"] ?? corpo; } catch (JsonException) { }
                throw new Exception($"Mercado Pago respondeu {(int)resposta.StatusCode}: {mensagem}");
            }

            // Gives null if the success body has no init_point.
            return (string)JObject.Parse(corpo)["init_point"];
        }

        public async Task<string> ConsultarStatusPagamento(string externalReference)
        {
            try
            {
                // Sorting by date_created descending puts the most recent payment for this
                // reference at results[0].
                string url = $"{_apiUrl}/v1/payments/search?external_reference={Uri.EscapeDataString(externalReference)}&sort=date_created&criteria=desc";
                HttpResponseMessage resposta = await _http.GetAsync(url);
                if (!resposta.IsSuccessStatusCode)
                    return "error";

                JArray resultados = (JArray)JObject.Parse(await resposta.Content.ReadAsStringAsync())["results"];
                if (resultados == null || resultados.Count == 0)
                    return "not_found";

                return (string)resultados[0]["status"];
            }
            catch (Exception)
            {
                // This also covers network errors and a body without a "results" array.
                return "error";
            }
        }
    }
}
