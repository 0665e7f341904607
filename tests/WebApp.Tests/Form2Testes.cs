/*
 * xUnit tests that drive Form2 in-process. Each test gets a new class instance, and so its own
 * MercadoPagoFalso, reached through MERCADOPAGO_API_URL, and its own CaixasDeMensagem to catch
 * message boxes. Tests click buttons, then pump the message loop through Esperar until the
 * asynchronous work shows on screen, and they read Form2's private fields by reflection through
 * Campo. Dispose stops both helpers and deletes the app folder, so no saved key carries over to
 * the next test. Parallel runs are disabled because the tests share process environment variables
 * and that folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebApp.Tests
{
    public class Form2Testes : IDisposable
    {
        /// <summary>
        /// This folder holds the key file that the tests check, and Dispose deletes it after each
        /// test.
        /// </summary>
        private static readonly string appDir = Path.Combine(Application.StartupPath, "app");
        private static readonly string arquivoSenha = Path.Combine(appDir, "dwlderx.txt");
        private readonly CaixasDeMensagem caixas = new CaixasDeMensagem();
        private readonly MercadoPagoFalso mercadoPago = new MercadoPagoFalso();

        public Form2Testes()
        {
            // This must be set before AbrirForm, because MercadoPagoService reads the variable
            // only in its constructor.
            Environment.SetEnvironmentVariable("MERCADOPAGO_API_URL", mercadoPago.Url);
            Environment.SetEnvironmentVariable("BROWSER", "true");
        }

        public void Dispose()
        {
            caixas.Dispose();
            mercadoPago.Dispose();
            if (Directory.Exists(appDir))
                Directory.Delete(appDir, true);
        }

        private Form2 AbrirForm()
        {
            var form = new Form2();
            form.Show();
            // Processes pending messages, so work queued by showing the form runs before the test
            // inspects it.
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Reads a private instance field by name. A misspelled name makes GetField return null and
        /// the call throw NullReferenceException.
        /// </summary>
        private static T Campo<T>(Form2 form, string nome) =>
            (T)typeof(Form2).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        private static void Esperar(Func<bool> condicao)
        {
            // After 10 s it gives up silently, so the caller's next assertion fails instead of the
            // test hanging.
            DateTime limite = DateTime.Now.AddSeconds(10);
            while (!condicao() && DateTime.Now < limite)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // Clica em OBTER CHAVE DE REGISTRO e espera o fim do clique
        private static void Comprar(Form2 form)
        {
            var buttonComprar = (Button)form.Controls["buttonComprar"];
            buttonComprar.PerformClick();
            // The click returns before the purchase finishes. Pumping continues until the button
            // no longer shows the processing text.
            Esperar(() => buttonComprar.Text != "⏳ Processando...");
        }

        [Fact]
        public void AbrirSemRegistroValidoMantemODialogoAberto()
        {
            using (Form2 form = AbrirForm())
            {
                Assert.Equal(DialogResult.None, form.DialogResult);
                Assert.True(form.Visible);
            }

            Directory.CreateDirectory(appDir);
            // In the second case the key file exists but holds a wrong value. It must still leave
            // the dialog open.
            File.WriteAllText(arquivoSenha, "outra coisa");
            using (Form2 form = AbrirForm())
            {
                Assert.Equal(DialogResult.None, form.DialogResult);
                Assert.True(form.Visible);
            }

            // One box per opening: with no file and with the wrong file.
            Assert.Equal(2, caixas.Textos.Count);
            Assert.All(caixas.Textos, t => Assert.StartsWith("Configure o Access Token do Mercado Pago!", t));
        }

        [Fact]
        public void RegistrarComChaveErradaOuVaziaAvisaELimpaOCampo()
        {
            using (Form2 form = AbrirForm())
            {
                var textBoxChave = (TextBox)form.Controls["textBoxChave"];
                var buttonRegistrar = (Button)form.Controls["buttonRegistrar"];
                foreach (string chave in new[] { "12345", "" })
                {
                    caixas.Textos.Clear();
                    textBoxChave.Text = chave;
                    buttonRegistrar.PerformClick();

                    Assert.Equal(new[] { "Chave inválida! Tente novamente." }, caixas.Textos);
                    Assert.Equal("", textBoxChave.Text);
                    Assert.Equal(DialogResult.None, form.DialogResult);
                }
            }
            // A rejected key must never be written to the key file.
            Assert.False(File.Exists(arquivoSenha));
        }

        [Fact]
        public void ComprarCriaOCheckoutEAguardaOPagamento()
        {
            using (Form2 form = AbrirForm())
            {
                Comprar(form);

                // The fake keeps the Authorization header and body of the last preference POST, so
                // these lines check what Form2 sent.
                Assert.Equal("Bearer APP_USR-xxxx-YOUR-ACCESS-TOKEN", mercadoPago.Autorizacao);
                Assert.Equal(37.5m, (decimal)mercadoPago.Preferencia["items"][0]["unit_price"]);
                Assert.Equal(Campo<string>(form, "_externalReference"), (string)mercadoPago.Preferencia["external_reference"]);
                Assert.Equal("🌐 Checkout aberto. Aguardando pagamento...", Campo<Label>(form, "lblStatusMP").Text);
                Panel panelBloqueado = Campo<Panel>(form, "panelBloqueado");
                Assert.True(panelBloqueado.Visible);
                // A lower child index is higher in the z-order, so the blocking panel lies above
                // pictureBox1.
                Assert.True(form.Controls.GetChildIndex(panelBloqueado) < form.Controls.GetChildIndex(form.Controls["pictureBox1"]));
                Assert.True(Campo<System.Windows.Forms.Timer>(form, "_pollingTimer").Enabled);
            }
        }

        [Fact]
        public void ComprarComFalhaDaApiDevolveOBotao()
        {
            mercadoPago.StatusPreferencia = 500;
            using (Form2 form = AbrirForm())
            {
                Comprar(form);

                Assert.StartsWith("❌ Erro ao criar pagamento: ", Campo<Label>(form, "lblStatusMP").Text);
                Assert.Contains("falha no teste", Campo<Label>(form, "lblStatusMP").Text);
                var buttonComprar = (Button)form.Controls["buttonComprar"];
                Assert.True(buttonComprar.Enabled);
                Assert.Equal("💳 Comprar Licença", buttonComprar.Text);
                Assert.False(Campo<System.Windows.Forms.Timer>(form, "_pollingTimer").Enabled);
            }
        }

        [Fact]
        public void ConsultaDoPagamentoMostraCadaStatus()
        {
            using (Form2 form = AbrirForm())
            {
                Comprar(form);
                var timer = Campo<System.Windows.Forms.Timer>(form, "_pollingTimer");
                // With 50 ms polling, each status the fake switches to is seen within the 10 s
                // wait.
                timer.Interval = 50;
                Label lblStatusMP = Campo<Label>(form, "lblStatusMP");
                var buttonComprar = (Button)form.Controls["buttonComprar"];

                // Each pair holds the fake's payment status and the expected label text. Null
                // means no payment, and "falha" makes the search answer 500.
                foreach (var caso in new[] { new[] { null, "🔍 Aguardando pagamento..." },
                    new[] { "pending", "⏳ Pagamento pendente. Aguardando..." },
                    new[] { "falha", "⚠️ Erro ao consultar pagamento" },
                    new[] { "rejected", "❌ Pagamento rejeitado! Tente novamente." } })
                {
                    mercadoPago.StatusPagamento = caso[0];
                    Esperar(() => lblStatusMP.Text == caso[1]);
                    Assert.Equal(caso[1], lblStatusMP.Text);
                    // Polling keeps running for every case but "rejected", which stops the timer.
                    // After the loop, the test checks that "rejected" also returned the button and
                    // hid the blocking panel.
                    Assert.Equal(caso[0] != "rejected", timer.Enabled);
                }

                Assert.True(buttonComprar.Enabled);
                Assert.Equal("💳 Tentar Novamente", buttonComprar.Text);
                Assert.False(Campo<Panel>(form, "panelBloqueado").Visible);
            }
        }

        [Fact]
        public void PagamentoAprovadoLiberaOPrograma()
        {
            // Set before opening the form, so the first poll already sees the approval.
            mercadoPago.StatusPagamento = "approved";
            Form2 form = AbrirForm();
            Comprar(form);
            Campo<System.Windows.Forms.Timer>(form, "_pollingTimer").Interval = 50;
            Label lblStatusMP = Campo<Label>(form, "lblStatusMP");
            // Waits until two message boxes have been caught and closed.
            Esperar(() => caixas.Textos.Count == 2);
            // Descarta o form já: 2 s depois LiberarPrograma chamaria Application.Restart()
            form.Dispose();

            // These are checked after Dispose, because the Label object still keeps its text and
            // the file stays on disk.
            Assert.Equal("✅ PAGAMENTO APROVADO! Programa liberado!", lblStatusMP.Text);
            Assert.True(File.Exists(arquivoSenha));
        }
    }
}
