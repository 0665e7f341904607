/*
 * Lets tests run code that shows message boxes without blocking on them. A Windows Forms timer
 * ticks only while the UI thread pumps messages, as a modal box's loop or Application.DoEvents
 * does. On each tick it copies every box's private text into Textos by reflection and then closes
 * the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace WebApp.Tests
{
    // Sob o Mono, MessageBox é um Form em Application.OpenForms: anota o texto e fecha cada caixa.
    public sealed class CaixasDeMensagem : IDisposable
    {
        public readonly List<string> Textos = new List<string>();
        private readonly Timer _timer = new Timer { Interval = 50 };

        public CaixasDeMensagem()
        {
            _timer.Tick += (s, e) =>
            {
                // ToList copies the open forms first, because Close changes Application.OpenForms
                // during the loop.
                foreach (Form caixa in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    Textos.Add((string)caixa.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(caixa));
                    caixa.Close();
                }
            };
            _timer.Start();
        }

        public void Dispose() => _timer.Dispose();
    }
}
