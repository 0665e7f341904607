/*
 * Starts the Windows Forms app with Form2 as its main window.
 */
using System;
using System.Windows.Forms;

namespace WebApp
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form2());
        }
    }
}
