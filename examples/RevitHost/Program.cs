using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

// The host's part: reads the manifest beside it, starts each application on the stand-in, prints the
// ribbon that was built, and with "run <FullClassName>" runs that command on a new stand-in document.
internal static class Program
{
    private static int Main(string[] args)
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        var addIns = XDocument.Load(Path.Combine(folder, "EnvLoader.addin")).Root.Elements("AddIn").ToList();
        var uiControlled = new UIControlledApplication();
        var started = new System.Collections.Generic.List<IExternalApplication>();
        // A dialog that an application opens answers its default: a timer on this thread prints it and presses its default button.
        var dialogs = new System.Windows.Forms.Timer { Interval = 200 };
        dialogs.Tick += (sender, e) => AnswerDialogs();
        dialogs.Start();
        foreach (var addIn in addIns.Where(a => (string)a.Attribute("Type") == "Application"))
        {
            Type type = FindType(folder, addIn);
            if (type == null)
            {
                Console.WriteLine($"Application {addIn.Element("FullClassName").Value}: not in {addIn.Element("Assembly").Value}");
                continue;
            }
            var application = (IExternalApplication)Activator.CreateInstance(type);
            try
            {
                Console.WriteLine($"Application {type.FullName}: OnStartup -> {application.OnStartup(uiControlled)}");
            }
            catch (Exception ex)
            {
                // The host reports an application whose start throws as failed, with the exception's message, and does not shut it down.
                Console.WriteLine($"Application {type.FullName}: OnStartup -> Failed {ex.GetType().Name}: {ex.Message}");
                continue;
            }
            started.Add(application);
        }
        PrintRibbon(uiControlled);

        int exitCode = 0;
        if (args.Length == 2 && args[0] == "run")
        {
            var addIn = addIns.FirstOrDefault(a => a.Element("FullClassName")?.Value == args[1]);
            Type type = addIn == null ? null : FindType(folder, addIn);
            if (type == null)
            {
                Console.WriteLine($"Command {args[1]}: not in the manifest or not in its assembly");
                exitCode = 1;
            }
            else
            {
                // A project opens on a floor plan, the view a command starts in.
                var document = new Document();
                document.ActiveView = document.AddElement(new ViewPlan { Name = "Level 1" });
                var uiApplication = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(document) };
                string message = string.Empty;
                try
                {
                    var command = (IExternalCommand)Activator.CreateInstance(type);
                    Result result = command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
                    Console.WriteLine($"Command {type.FullName}: {result} {message}");
                }
                catch (Exception ex)
                {
                    // The host reports a command that throws as failed, with the exception's message.
                    Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                    Console.WriteLine($"Command {type.FullName}: Failed {inner.GetType().Name}: {inner.Message}");
                    exitCode = 2;
                }
            }
        }
        foreach (var application in started)
            Console.WriteLine($"Application {application.GetType().FullName}: OnShutdown -> {application.OnShutdown(uiControlled)}");
        return exitCode;
    }

    // The dialogs answered so far, with the ticks each has stayed open since.
    private static readonly System.Collections.Generic.Dictionary<System.Windows.Forms.Form, int> Answered = new System.Collections.Generic.Dictionary<System.Windows.Forms.Form, int>();

    private static void AnswerDialogs()
    {
        foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
        {
            // A dialog that refuses its default answer (it asks for input first) is closed a second later, as by Esc.
            if (Answered.TryGetValue(form, out int ticks))
            {
                Answered[form] = ++ticks;
                if (ticks == 5)
                {
                    Console.WriteLine($"Dialog \"{form.Text}\": still open -> closed");
                    form.BeginInvoke(new Action(form.Close));
                }
                continue;
            }
            Answered[form] = 0;
            // Mono's message box holds its text in a private field; other forms show their title.
            object text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
            Console.WriteLine($"Dialog \"{form.Text}\": {text ?? form.Text} -> default");
            // The answer runs after this tick, so that a dialog it opens in turn is answered by the next ticks.
            if (form.AcceptButton != null)
                form.BeginInvoke(new Action(form.AcceptButton.PerformClick));
            else
                form.BeginInvoke(new Action(form.Close));
        }
    }

    private static Type FindType(string folder, XElement addIn)
    {
        Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, addIn.Element("Assembly").Value));
        return assembly.GetType(addIn.Element("FullClassName").Value);
    }

    private static void PrintRibbon(UIControlledApplication uiControlled)
    {
        foreach (string tab in new[] { UIControlledApplication.AddInsTab }.Concat(uiControlled.RibbonTabs))
        {
            var panels = uiControlled.GetRibbonPanels(tab);
            if (tab == UIControlledApplication.AddInsTab && panels.Count == 0)
                continue;
            Console.WriteLine($"Tab {tab}");
            foreach (var panel in panels)
            {
                Console.WriteLine($"  Panel {panel.Name}");
                foreach (var item in panel.GetItems())
                    PrintItem(item, "    ");
            }
        }
    }

    private static void PrintItem(RibbonItem item, string indent)
    {
        string command = item is PushButton push ? " -> " + push.ClassName : string.Empty;
        Console.WriteLine($"{indent}{item.GetType().Name} {item.Name} \"{item.ItemText}\"{command}");
        if (item is PulldownButton pulldown)
            foreach (var child in pulldown.GetItems())
                PrintItem(child, indent + "  ");
    }
}
