using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ConfigEditor;
using EvvoNia;

namespace ACE.Tests
{
    /// <summary>
    /// Starts the Configuration Editor's main window on a fresh data folder and reaches into its
    /// windows for the Configuration Editor tests.
    /// </summary>
    internal static class ConfigEditorKit
    {
        public static readonly string DefaultTemplate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default", "Default.xml");

        /// <summary>
        /// A new main window whose data folder (returned in data) holds TMP/Default.xml, with
        /// GENERIC.ICO and DISABLED.ICO in the Images folder and the settings reset.
        /// </summary>
        public static MDIParent Start(out string data)
        {
            string storage = TestEnvironment.NewFolder();
            ResetSettings(storage);

            string images = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE", "Images");
            Directory.CreateDirectory(images);
            foreach (string name in new[] { "GENERIC.ICO", "DISABLED.ICO" })
            {
                using (Bitmap bitmap = new Bitmap(16, 16))
                {
                    bitmap.Save(Path.Combine(images, name), ImageFormat.Png);
                }
            }

            data = Path.Combine(storage, "ACE");
            Directory.CreateDirectory(Path.Combine(data, "TMP"));
            File.Copy(DefaultTemplate, Path.Combine(data, "TMP", "Default.xml"));

            MDIParent main = new MDIParent();
            main.Show();
            Application.DoEvents();
            return main;
        }

        /// <summary>
        /// The settings as on a first start, with the given local storage folder.
        /// </summary>
        private static void ResetSettings(string storage)
        {
            ApplicationSettings settings = new ApplicationSettings();
            settings.LocalStorageLocation = storage;
            settings.RecentFiles = new List<string>();
            settings.IconSize = 16;
            settings.AllowMinorErrors = false;
            settings.OpenChildMaximized = false;
            settings.IsChildMaximized = false;
            settings.CompileForHcp = false;
            settings.Save();
        }

        /// <summary>
        /// Closes the window without the children's save prompts and resets the settings, which
        /// other tests share.
        /// </summary>
        public static void Stop(MDIParent main)
        {
            if (!main.IsDisposed)
            {
                foreach (Form child in main.MdiChildren)
                {
                    Set(child, "isFileModified", false);
                }
                // A dialog raised while closing (e.g. a field's validation) is closed unanswered.
                using (new ConfigEditorDialogs())
                {
                    main.Close();
                    main.Dispose();
                }
            }
            ResetSettings(TestEnvironment.Home);
        }

        /// <summary>
        /// Writes CFG/name.xml: the default template's System with the given number of channels.
        /// </summary>
        public static string MakeConfiguration(string data, string name, int channels)
        {
            AceTemplate template = new AceTemplate();
            template.ParseFromXml(DefaultTemplate);
            AceConfiguration configuration = new AceConfiguration();
            configuration.InitializeFromTemplate(template);
            configuration.Properties.Name = name;
            AceNodeType channel = template.FindNodeOfType("Channel");
            for (int i = 1; i <= channels; i++)
            {
                configuration.Nodes.Children.AddLast(channel.CreateInstance("Channel" + i, i, configuration.Nodes.Name));
            }
            configuration.RefreshCompiledFilenames(template);

            string path = Path.Combine(data, "CFG", name + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            configuration.SaveToXml(path);
            return path;
        }

        /// <summary>
        /// Opens the configuration through the main window and returns its child, with the tree
        /// expanded.
        /// </summary>
        public static ConfigForm Open(MDIParent main, string path)
        {
            Assert(true.Equals(Call(main, "OpenConfiguration", path)), "OpenConfiguration failed");
            ConfigForm child = (ConfigForm)main.ActiveMdiChild;
            child.tvw.ExpandAll();
            Application.DoEvents();
            return child;
        }

        public static TreeNode Select(ConfigForm child, string name)
        {
            TreeNode node = Find(child.tvw.Nodes, name);
            child.tvw.SelectedNode = node;
            Application.DoEvents();
            return node;
        }

        public static TreeNode Find(TreeNodeCollection nodes, string name)
        {
            foreach (TreeNode node in nodes)
            {
                TreeNode found = node.Text == name ? node : Find(node.Nodes, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length
                    && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Calls an event handler taking (object, EventArgs).
        /// </summary>
        public static void Handler(object target, string method)
        {
            Call(target, method, null, EventArgs.Empty);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (Control inner in All(control))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// Presses the button of that text (MessageBox buttons included).
        /// </summary>
        public static Action<Form> Press(string text)
        {
            return form => All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
        }

        /// <summary>
        /// Types the path into a file dialog and presses Open or Save.
        /// </summary>
        public static Action<Form> ChooseFile(string path)
        {
            return form =>
            {
                All(form).OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
                All(form).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            };
        }

        public static string MessageText(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return field == null ? form.Text : (string)field.GetValue(form);
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }
    }

    /// <summary>
    /// Answers the modal dialogs (message boxes, file dialogs, the program's dialogs) that open
    /// while it lives, one answer each in order of appearance. A dialog beyond the answers, or
    /// one still open after 15 seconds, is closed, so no test can hang on it. The shown dialogs
    /// are recorded with their caption and text.
    /// </summary>
    internal sealed class ConfigEditorDialogs : IDisposable
    {
        private readonly Queue<Action<Form>> answers;
        private readonly HashSet<Form> seen = new HashSet<Form>();
        private readonly Timer timer = new Timer { Interval = 50 };
        private readonly DateTime deadline = DateTime.Now.AddSeconds(15);
        public readonly List<string> Shown = new List<string>();

        public ConfigEditorDialogs(params Action<Form>[] answers)
        {
            this.answers = new Queue<Action<Form>>(answers);
            timer.Tick += Tick;
            timer.Start();
        }

        public int Unanswered => answers.Count;

        private void Tick(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                if (DateTime.Now > deadline)
                {
                    form.Close();
                }
                else if (seen.Add(form))
                {
                    Shown.Add(form.Text + ": " + ConfigEditorKit.MessageText(form));
                    Action<Form> answer = answers.Count > 0 ? answers.Dequeue() : (f => f.Close());
                    // The answer runs after this tick, so a dialog it opens is answered too.
                    form.BeginInvoke((Action)(() => answer(form)));
                }
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
