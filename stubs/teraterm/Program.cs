// Stands in for Tera Term (ttermpro.exe), the terminal program that Connect to Device Console
// starts. It connects to nothing: it writes the arguments it was given and the macro file it was
// handed (/M=) to ttermpro.log beside itself and exits.
using System;
using System.Collections.Generic;
using System.IO;

namespace TeraTermStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            List<string> lines = new List<string>();
            lines.Add("Stand-in for Tera Term (ttermpro.exe): nothing was connected.");
            lines.Add("Arguments: " + string.Join(" ", args));
            foreach (string arg in args)
            {
                lines.Add("Argument: " + arg);
            }
            foreach (string arg in args)
            {
                if (arg.StartsWith("/M=", StringComparison.OrdinalIgnoreCase))
                {
                    string macro = arg.Substring(3).Trim('"');
                    lines.Add("Macro: " + macro);
                    if (File.Exists(macro))
                    {
                        lines.AddRange(File.ReadAllLines(macro));
                    }
                    else
                    {
                        lines.Add("(macro file not found)");
                    }
                }
            }

            // Written whole under another name first, so a reader never sees half a log.
            string log = Path.Combine(folder, "ttermpro.log");
            string temporary = log + ".tmp";
            File.WriteAllLines(temporary, lines.ToArray());
            if (File.Exists(log))
            {
                File.Delete(log);
            }
            File.Move(temporary, log);
            return 0;
        }
    }
}
