// Stand-in for Outlook, the host program: it does Outlook's part and no more. It loads the add-in
// as Outlook does, shows one account's folder of a profile on disk (see stubs/Office/Outlook.cs),
// selects a mail, prints the add-in's ribbon through the ribbon's own callbacks, presses a button
// or shows the add-in's form region, prints the ribbon and the mails again and shuts the add-in down.
//   OutlookHost <profile-folder> <account> [<mail>] [<control-id> | region]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public static class Program
    {
        private class RibbonUI : IRibbonUI
        {
            /// <summary>
            /// This only prints a line. Outlook, by contrast, calls the ribbon's get callbacks
            /// again after Invalidate.
            /// </summary>
            public void Invalidate()
            {
                Console.WriteLine("(the add-in refreshed its ribbon)");
            }
        }

        private class RibbonControl : IRibbonControl
        {
            public object Context { get; set; }
            public string Id { get; set; }
        }

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: OutlookHost <profile-folder> <account> [<mail>] [<control-id> | region]");
                return 2;
            }
            string accountFolder = Path.GetFullPath(Path.Combine(args[0], args[1]));
            string mail = args.Skip(2).FirstOrDefault(a => a.EndsWith(".eml"));
            string action = args.Skip(2).FirstOrDefault(a => !a.EndsWith(".eml"));

            Outlook.Application application = new Outlook.Application(args[0]);
            Outlook.Explorer explorer = application.ActiveExplorer();
            Assembly addInAssembly = Assembly.Load("AntiSpamOutlookAddin");
            Type addInType = addInAssembly.GetTypes().First(t => typeof(OutlookAddInBase).IsAssignableFrom(t));
            OutlookAddInBase addIn = (OutlookAddInBase)Activator.CreateInstance(addInType);
            addIn.Start(application);
            IRibbonExtensibility ribbon = addIn.GetRibbon();
            XElement customUI = XElement.Parse(ribbon.GetCustomUI("Microsoft.Outlook.Explorer"));
            Callback(ribbon, customUI, "onLoad", new RibbonUI());

            explorer.CurrentFolder = new Outlook.Folder(Path.Combine(accountFolder, mail == null ? "Inbox" : Path.GetDirectoryName(mail)));
            Outlook.MailItem mailItem = mail == null ? null : new Outlook.MailItem(application, Path.Combine(accountFolder, mail));
            if (mailItem != null)
            {
                explorer.AddToSelection(mailItem);
            }
            Console.WriteLine("Outlook shows " + explorer.CurrentFolder.EntryID + (mail == null ? "" : ", " + mail + " selected"));
            PrintRibbon(ribbon, customUI);

            if (action == "region")
            {
                Type regionType = addInAssembly.GetTypes().First(t => typeof(FormRegionBase).IsAssignableFrom(t));
                FormRegionBase region = (FormRegionBase)Activator.CreateInstance(regionType, new Outlook.FormRegion(mailItem));
                using (Form window = new Form() { Text = mail, Width = 760, Height = 160 })
                {
                    region.Dock = DockStyle.Fill;
                    window.Controls.Add(region);
                    window.Shown += (s, e) => Console.WriteLine("Region: " + string.Join(" | ", region.Controls.Cast<Control>().Select(c => c.Text)));
                    window.ShowDialog();
                }
            }
            else if (action != null)
            {
                XElement button = customUI.Descendants().First(b => (string)b.Attribute("id") == action);
                RibbonControl control = new RibbonControl() { Id = action, Context = explorer };
                if ((bool)Callback(ribbon, button, "getEnabled", control))
                {
                    Console.WriteLine("Pressing " + action);
                    Callback(ribbon, button, "onAction", control);
                }
                else
                {
                    Console.WriteLine(action + " is disabled: Outlook does not press it");
                }
            }

            PrintRibbon(ribbon, customUI);
            foreach (string file in Directory.GetFiles(accountFolder, "*.eml", SearchOption.AllDirectories).OrderBy(f => f))
            {
                Console.WriteLine("  " + file.Substring(accountFolder.Length + 1));
            }
            addIn.Stop();
            return 0;
        }

        private static object Callback(IRibbonExtensibility ribbon, XElement element, string callback, object argument)
        {
            string name = (string)element.Attribute(callback);
            return ribbon.GetType().GetMethod(name).Invoke(ribbon, new object[] { argument });
        }

        private static void PrintRibbon(IRibbonExtensibility ribbon, XElement customUI)
        {
            foreach (XElement button in customUI.Descendants().Where(e => e.Name.LocalName == "button"))
            {
                // Context stays null here, unlike Outlook, where a control on the explorer's
                // ribbon carries the Explorer as its Context.
                RibbonControl control = new RibbonControl() { Id = (string)button.Attribute("id") };
                Console.WriteLine("  [{0}] {1} \"{2}\"", (bool)Callback(ribbon, button, "getEnabled", control) ? "enabled " : "disabled",
                    control.Id, Callback(ribbon, button, "getLabel", control));
            }
        }
    }
}
