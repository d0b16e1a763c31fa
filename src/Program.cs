/*
 * Runs the Windows Forms message loop with StartForm as the main window.
 */
using System;
using System.Windows.Forms;

namespace RalvaVik
{
    internal static class Program
    {
        [MTAThread]
        static void Main()
        {
            Application.Run(new StartForm());
        }
    }
}
