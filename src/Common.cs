/*
 * Shared Help menu handler that opens the help web page through Process.Start.
 */
using System;
using System.Diagnostics;

namespace CATScanner
{
    public class Common
    {
        public static void Help(System.Object sender, EventArgs e)
        {
            Process.Start("http://www.help-site.example/CATScanner/help.php");
        }
    }
}
