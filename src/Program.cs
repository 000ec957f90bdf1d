/*
 * Rewrites the event log XML named by the first argument into actions_res.xml in the same folder,
 * moving each file's delete event after any later event. One pass over the rows sorted by filename
 * and date records the new delete dates. A second pass applies them while writing every event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Security;

namespace ConsoleApplication2
{
    class Program
    {
        static void Main(string[] args)
        {

            // With no argument, print usage and wait for a key before exiting.
            if (1>args.Length )
            {
                Console.WriteLine("use: " + new FileInfo(Environment.GetCommandLineArgs()[0]).Name + " codeswarmlog.xml");
                Console.ReadKey();
                return;
            }

            DataSet dsCodeSwarm = new DataSet();
            FileInfo codeswarmLog = new FileInfo(args[0]);

            // A missing input file ends the program silently, with nothing written.
            if (!codeswarmLog.Exists) return;

            dsCodeSwarm.ReadXml(args[0]);

            BindingSource bsCodeSwarm = new BindingSource();
            bsCodeSwarm.DataSource = dsCodeSwarm;
            bsCodeSwarm.DataMember = "event";
            // The sort keeps each file's events adjacent and in date order for both passes.
            bsCodeSwarm.Sort = "filename,date";

            IDictionary<object, long> dctFiles = new Dictionary<object, long>();

            foreach (DataRowView item in bsCodeSwarm)
	        {
                long dat = long.Parse(item["date"].ToString().Trim());
                // Example: file a deleted at 100, then changed at 200. The D row stores 100; the
                // next row sees 100 < 200 and stores 1200, after that change.
                if (item["action"].ToString().Trim() == "D") dctFiles[item["filename"]] = dat;
                else if (dctFiles.ContainsKey(item["filename"]) && dctFiles[item["filename"]] < dat) dctFiles[item["filename"]] = dat + 1000;

            }

            int Index = 0;
            string[] Spinner = new[] { "\\", "|", "/", "—" };

            using (StreamWriter NewLog = new StreamWriter(codeswarmLog.Directory + @"\actions_res.xml"))
            {
                NewLog.WriteLine("<?xml version=\"1.0\"?>\n\t<file_events>");
                
                foreach (DataRowView item in bsCodeSwarm)
	            {
                    // Only delete rows take the stored date; other rows keep theirs.
                    if ( item["action"].ToString().Trim() == "D" && dctFiles.ContainsKey(item["filename"]) ) item["date"] = dctFiles[item["filename"]].ToString();
                    // Placeholders {2} and {3} are swapped against argument order so action and
                    // filename land in the right attributes.
                    NewLog.WriteLine(@"		<event date=""{0}"" author=""{1}"" filename=""{3}"" action=""{2}"" comment=""""/>", 
                        item["date"], SecurityElement.Escape(item["author"].ToString()), SecurityElement.Escape(item["action"].ToString()), SecurityElement.Escape(item["filename"].ToString()));

                    Console.CursorTop = 1;
                    Console.CursorLeft = 1;
                    Console.Write(Spinner[Index]);
                    // Wraps back to the first spinner character after the last.
                    Index = (Index >= Spinner.Length - 1) ? 0 : Index + 1;
	            }
               
                NewLog.WriteLine("	</file_events>");
            }
        }
    }
}
