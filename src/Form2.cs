/*
 * Form2 is a registration dialog that unlocks the program either by a typed key or by a payment
 * made in the browser. The constructor builds the designer controls, adds a status label and a
 * panel in code, creates the payment service and a five-second timer, in that order, so that later
 * handlers can use them. On load, a file in the startup folder's "app" subfolder is read, and if
 * its trimmed text matches a fixed value the dialog closes with OK at once. Buying creates a
 * checkout for a fixed amount, opens it in the browser and starts the timer. Each tick queries the
 * payment by its generated reference until it is approved or rejected. Approval, or a matching
 * typed key, writes that file and ends with DialogResult OK and an application restart.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Media;

namespace WebApp
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Attribute id passed to DwmSetWindowAttribute by the constructor; it is read nowhere
        /// else.
        /// </summary>
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        /// <summary>
        /// Calls into the Desktop Window Manager; the int it returns is not checked by the caller.
        /// </summary>
        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        // Mercado Pago
        private MercadoPagoService _mpService;
        /// <summary>
        /// Built in ConfigurarTimerPolling but started only by buttonComprar_Click after a checkout
        /// URL comes back; stopped on approval, on rejection or when the form closes.
        /// </summary>
        private Timer _pollingTimer;
        /// <summary>
        /// Sent with the checkout and later used to look the payment up; while it is null or empty,
        /// timer ticks return without querying.
        /// </summary>
        private string _externalReference;
        private bool _pagamentoAprovado = false;
        /// <summary>
        /// This label and the panel below are built in code rather than in the designer, so they
        /// exist only after InicializarComponentesMP has run in the constructor.
        /// </summary>
        private Label lblStatusMP;
        private Panel panelBloqueado;

        public Form2()
        {
            // Must run first: the dark-mode call reads Handle, and InicializarComponentesMP calls
            // pictureBox1.SendToBack.
            InitializeComponent();

            // Only Windows major version 10 or later gets the attribute; reading this.Handle here
            // forces the window handle to be created.
            if (Environment.OSVersion.Version.Major >= 10)
            {
                int usarModoEscuro = 1;
                // Passed by ref with size 4, the byte size of an int; the value 1 switches the
                // setting on.
                DwmSetWindowAttribute(this.Handle, DWMWA_USE_IMMERSIVE_DARK_MODE,
                    ref usarModoEscuro, 4);
            }

            InicializarComponentesMP();
            InicializarMercadoPago();
            ConfigurarTimerPolling();
        }

        private void InicializarComponentesMP()
        {
            // Label de status do Mercado Pago
            lblStatusMP = new Label();
            lblStatusMP.Text = "";
            lblStatusMP.Size = new Size(400, 30);
            lblStatusMP.Location = new Point(50, 180);
            lblStatusMP.ForeColor = Color.White;
            lblStatusMP.Visible = false;
            lblStatusMP.TextAlign = ContentAlignment.MiddleCenter;
            this.Controls.Add(lblStatusMP);

            // Panel de bloqueio/liberado
            panelBloqueado = new Panel();
            panelBloqueado.Size = new Size(450, 200);
            panelBloqueado.Location = new Point(25, 50);
            panelBloqueado.BackColor = Color.FromArgb(40, 40, 40);
            panelBloqueado.BorderStyle = BorderStyle.FixedSingle;
            panelBloqueado.Visible = false;
            this.Controls.Add(panelBloqueado);

            // A imagem (Dock Fill) vai para trás do label e do panel
            pictureBox1.SendToBack();
        }

        private void InicializarMercadoPago()
        {
            // Verificar se o Access Token está preenchido
            string accessToken = "APP_USR-xxxx-YOUR-ACCESS-TOKEN";
            
            // A placeholder token only triggers a warning; the service is still created below, so
            // _mpService is non-null once the constructor returns.
            if (string.IsNullOrEmpty(accessToken) || accessToken.Contains("xxxx"))
            {
                MessageBox.Show(
                    "Configure o Access Token do Mercado Pago!\n\nAcesse: https://developers.mercadopago.com.br",
                    "Configuração Necessária",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
            }

            // Inicializar serviço
            _mpService = new MercadoPagoService(accessToken);
        }

        private void ConfigurarTimerPolling()
        {
            _pollingTimer = new Timer();
            _pollingTimer.Interval = 5000; // Verificar a cada 5 segundos
            // Tick is wired here, but a new Timer stays stopped until Start is called.
            _pollingTimer.Tick += PollingTimer_Tick;
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            // Garante que o formulário esteja em preto
            this.BackColor = Color.Black;

            // Verificar se já está registrado
            VerificarRegistroExistente();
        }

        private void VerificarRegistroExistente()
        {
            string baseDir = Application.StartupPath;
            string appDir = Path.Combine(baseDir, "app");
            string arquivoSenha = Path.Combine(appDir, "dwlderx.txt");

            // If the file is missing or its text differs, nothing happens and the dialog stays
            // open for a key or a purchase.
            if (File.Exists(arquivoSenha))
            {
                // Trim drops surrounding whitespace and line breaks, so a trailing newline in the
                // file still matches.
                string conteudo = File.ReadAllText(arquivoSenha, System.Text.Encoding.UTF8).Trim();
                string c0 = string.Concat("523", "4128", "5", "8362522");
                if (conteudo == c0)
                {
                    // DialogResult is set before Close so that a caller reading the result sees
                    // OK.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Being async void, this handler relies on the try below to catch failures from the
        /// awaited call; disabling the button first stops a second click from starting another
        /// checkout while the request runs.
        /// </summary>
        private async void buttonComprar_Click(object sender, EventArgs e)
        {
            try
            {
                if (_mpService == null)
                {
                    MessageBox.Show(
                        "Serviço do Mercado Pago não configurado.\nConfigure o Access Token no código.",
                        "Erro de Configuração",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                    return;
                }

                buttonComprar.Enabled = false;
                buttonComprar.Text = "⏳ Processando...";

                // Mostrar mensagem de aguardando
                lblStatusMP.Visible = true;
                lblStatusMP.Text = "⏳ Criando pagamento no Mercado Pago...";
                lblStatusMP.ForeColor = Color.Cyan;

                // Gerar referência única
                _externalReference = $"usuario_{DateTime.Now.Ticks}_{new Random().Next(1000, 9999)}";

                // Criar preferência de pagamento
                string checkoutUrl = await _mpService.CriarPreferencia(_externalReference, 37.50m);

                // A null or empty URL skips this block and raises no error, so the button stays
                // disabled with its processing text.
                if (!string.IsNullOrEmpty(checkoutUrl))
                {
                    lblStatusMP.Text = "✅ Checkout criado! Abrindo navegador...";
                    lblStatusMP.ForeColor = Color.Green;

                    // Abrir checkout no navegador padrão (no Unix, pelo xdg-open)
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                        Process.Start("xdg-open", checkoutUrl);
                    else
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = checkoutUrl,
                            UseShellExecute = true
                        });

                    lblStatusMP.Text = "🌐 Checkout aberto. Aguardando pagamento...";
                    lblStatusMP.ForeColor = Color.Yellow;

                    // Mostrar panel de aguardando pagamento
                    panelBloqueado.Visible = true;
                    // Clearing first keeps repeated purchases from stacking labels in the panel.
                    panelBloqueado.Controls.Clear();

                    Label lblAguardando = new Label();
                    lblAguardando.Text = "⏳ AGUARDANDO PAGAMENTO\n\nComplete o pagamento no navegador\nO programa será liberado automaticamente\n\n⏱️ Verificando a cada 5 segundos...";
                    lblAguardando.Size = new Size(400, 150);
                    lblAguardando.Location = new Point(25, 25);
                    lblAguardando.ForeColor = Color.White;
                    lblAguardando.TextAlign = ContentAlignment.MiddleCenter;
                    lblAguardando.Font = new Font("Arial", 11, FontStyle.Bold);
                    panelBloqueado.Controls.Add(lblAguardando);

                    // Iniciar pooling
                    _pollingTimer.Start();

                    buttonComprar.Text = "⏳ Aguardando pagamento...";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"Erro ao criar pagamento: {ex.Message}",
                    "Erro",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );

                lblStatusMP.Text = $"❌ Erro ao criar pagamento: {ex.Message}";
                lblStatusMP.ForeColor = Color.Red;

                // Re-enabling the button lets the user retry after a failure.
                buttonComprar.Enabled = true;
                buttonComprar.Text = "💳 Comprar Licença";
            }
        }

        /// <summary>
        /// Trims the typed key, compares it with a fixed value, and on a match creates the app
        /// folder, writes the file, closes with OK, plays a sound and restarts.
        /// </summary>
        private void buttonRegistrar_Click(object sender, EventArgs e)
        {
            try
            {
                string chave = textBoxChave.Text.Trim();
                // The comparison with == is ordinal and case-sensitive.
                string c0 = string.Concat("5234", "12858362", "522");

                if (chave == c0)
                {
                    string appDir = Path.Combine(Application.StartupPath, "app");

                    if (!Directory.Exists(appDir))
                        Directory.CreateDirectory(appDir);

                    string arquivoSenha = Path.Combine(appDir, "dwlderx.txt");
                    string conteudoSenha = "DOWNLOADERX\r\nTenha total controle sobre suas mídias.\r\nBaixe vídeos e playlists inteiras do Youtube e de " +
                    "outros sites com a conversão automática instantânia para mp3 e mp4.";

                    // WriteAllText replaces any existing file content.
                    File.WriteAllText(arquivoSenha, conteudoSenha, System.Text.Encoding.UTF8);

                    MessageBox.Show("Registro realizado com sucesso!", "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.DialogResult = DialogResult.OK;
                    // Close does not end this method: the lines after it still run, the sound
                    // plays synchronously on the UI thread, and only then does Application.Restart
                    // run.
                    this.Close();

                    // Toca som antes de reiniciar
                    try
                    {
                        string somPath = Path.Combine(Application.StartupPath, "wav", "magic.wav");
                        if (File.Exists(somPath))
                        {
                            using (var player = new System.Media.SoundPlayer(somPath))
                            {
                                player.PlaySync(); // Espera o som terminar
                            }
                        }
                    }
                    catch { }

                    Application.Restart();
                }
                else
                {
                    MessageBox.Show("Chave inválida! Tente novamente.", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Clearing and refocusing the box lets the user type the key again at once.
                    textBoxChave.Clear();
                    textBoxChave.Focus();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Erro: " + ex.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so the labels can be set directly. The
        /// timer keeps running during the await, so a reply slower than 5 s lets another tick start
        /// its own query.
        /// </summary>
        private async void PollingTimer_Tick(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_externalReference))
                return;

            // Consultar status do pagamento
            string status = await _mpService.ConsultarStatusPagamento(_externalReference);

            // Status strings are matched exactly; any other value, including null, matches no case
            // and leaves the UI unchanged.
            switch (status)
            {
                case "approved":
                    // Stopping before LiberarPrograma keeps later ticks from starting another
                    // query.
                    _pollingTimer.Stop();
                    LiberarPrograma();
                    break;

                case "pending":
                    lblStatusMP.Text = "⏳ Pagamento pendente. Aguardando...";
                    lblStatusMP.ForeColor = Color.Yellow;
                    break;

                case "rejected":
                    lblStatusMP.Text = "❌ Pagamento rejeitado! Tente novamente.";
                    lblStatusMP.ForeColor = Color.Red;
                    _pollingTimer.Stop();
                    // Rejection restores the buy button and hides the panel; the next click
                    // overwrites _externalReference with a new one.
                    buttonComprar.Enabled = true;
                    buttonComprar.Text = "💳 Tentar Novamente";
                    panelBloqueado.Visible = false;
                    break;

                case "not_found":
                    lblStatusMP.Text = "🔍 Aguardando pagamento...";
                    break;

                case "error":
                    lblStatusMP.Text = "⚠️ Erro ao consultar pagamento";
                    break;
            }
        }

        /// <summary>
        /// Writes the file, switches the UI to its released state, blocks on a message box, then
        /// schedules close and restart.
        /// </summary>
        private void LiberarPrograma()
        {
            // Criar arquivo de registro
            string baseDir = Application.StartupPath;
            string appDir = Path.Combine(baseDir, "app");

            if (!Directory.Exists(appDir))
                Directory.CreateDirectory(appDir);

            string arquivoSenha = Path.Combine(appDir, "dwlderx.txt");
            string c0 = string.Concat("5234", "12858362", "522");
            // Writes the same concatenated value that buttonRegistrar_Click compares against.
            File.WriteAllText(arquivoSenha, c0, System.Text.Encoding.UTF8);

            // Atualizar UI
            lblStatusMP.Text = "✅ PAGAMENTO APROVADO! Programa liberado!";
            lblStatusMP.ForeColor = Color.Lime;
            lblStatusMP.Font = new Font("Arial", 10, FontStyle.Bold);

            // Atualizar panel
            panelBloqueado.Visible = true;
            panelBloqueado.BackColor = Color.FromArgb(0, 100, 0);
            panelBloqueado.Controls.Clear();

            Label lblLiberado = new Label();
            lblLiberado.Text = "✅ PROGRAMA LIBERADO!\n\nAcesso concedido com sucesso!\nO programa será reiniciado...";
            lblLiberado.Size = new Size(400, 150);
            lblLiberado.Location = new Point(25, 25);
            lblLiberado.ForeColor = Color.White;
            lblLiberado.TextAlign = ContentAlignment.MiddleCenter;
            lblLiberado.Font = new Font("Arial", 12, FontStyle.Bold);
            panelBloqueado.Controls.Add(lblLiberado);

            // Hiding the entry controls stops another registration or purchase from starting
            // during the countdown.
            buttonComprar.Visible = false;
            buttonRegistrar.Visible = false;
            textBoxChave.Visible = false;

            // Mostrar MessageBox e reiniciar
            MessageBox.Show(
                "Pagamento aprovado! Programa liberado! 🎉",
                "Sucesso!",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information
            );

            // Reiniciar após 2 segundos
            Task.Delay(2000).ContinueWith(_ =>
            {
                // The delay continuation runs off the UI thread, so Invoke moves the work back
                // onto the form's thread. The 2 s count starts only after the message box above is
                // closed, since Show blocks until then.
                this.Invoke(new Action(() =>
                {
                    // Toca som antes de reiniciar
                    try
                    {
                        string somPath = Path.Combine(Application.StartupPath, "wav", "magic.wav");
                        if (File.Exists(somPath))
                        {
                            using (var player = new System.Media.SoundPlayer(somPath))
                            {
                                player.PlaySync(); // Espera o som terminar
                            }
                        }
                    }
                    catch { }

                    DialogResult = DialogResult.OK;
                    Close();
                    // Restart comes after Close, so the form has already reported OK.
                    Application.Restart();
                }));
            });
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Stopping here keeps a tick from firing against a closing form; the null check covers
            // a timer that was never created.
            _pollingTimer?.Stop();
            base.OnFormClosing(e);
        }
    }
}
