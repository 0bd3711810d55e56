/*
 * Runs the conversion window with the command-line arguments until it closes.
 */
using System;
using System.Windows.Forms;

namespace csv2excel
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new ConvertForm(args));
        }
    }
}
