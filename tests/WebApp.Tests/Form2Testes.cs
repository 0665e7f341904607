using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebApp.Tests
{
    public class Form2Testes : System.IDisposable
    {
        private static readonly string appDir = Path.Combine(Application.StartupPath, "app");
        private static readonly string arquivoSenha = Path.Combine(appDir, "dwlderx.txt");
        private readonly CaixasDeMensagem caixas = new CaixasDeMensagem();

        public void Dispose()
        {
            caixas.Dispose();
            if (Directory.Exists(appDir))
                Directory.Delete(appDir, true);
        }

        private Form2 AbrirForm()
        {
            var form = new Form2();
            form.Show();
            Application.DoEvents();
            return form;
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
            File.WriteAllText(arquivoSenha, "outra coisa");
            using (Form2 form = AbrirForm())
            {
                Assert.Equal(DialogResult.None, form.DialogResult);
                Assert.True(form.Visible);
            }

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
            Assert.False(File.Exists(arquivoSenha));
        }
    }
}
