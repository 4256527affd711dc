/*
 * Starts the WPF application and shows MainWindow on an STA thread.
 */
using System;

namespace ElroRo
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            new System.Windows.Application().Run(new MainWindow());
        }
    }
}
