using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TemplateEditor;

namespace ACE.Tests
{
    /// <summary>
    /// Shared steps of the Template Editor tests: icons, legacy data, reflection and answering the
    /// modal dialogs the program opens.
    /// </summary>
    internal static class TemplateEditorKit
    {
        public static readonly string ImagesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Selnerel", "ACE", "Images");

        public static readonly string DefaultTemplate = Path.Combine(Path.GetDirectoryName(new Uri(typeof(MainForm).Assembly.CodeBase).LocalPath), "Default", "Default.xml");

        /// <summary>
        /// The bytes of a small icon (the program's own placeholder icon).
        /// </summary>
        public static byte[] IconBytes()
        {
            Icon icon = (Icon)new ComponentResourceManager(typeof(MainForm)).GetObject("$this.Icon");
            using (MemoryStream stream = new MemoryStream())
            {
                icon.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A MainForm started with version "1.0", with an icon in the Images folder so it does not
        /// ask for an icon archive.
        /// </summary>
        public static MainForm NewForm()
        {
            Directory.CreateDirectory(ImagesFolder);
            if (!File.Exists(Path.Combine(ImagesFolder, "GENERIC.ico")))
            {
                File.WriteAllBytes(Path.Combine(ImagesFolder, "GENERIC.ico"), IconBytes());
            }
            MainForm form = new MainForm(new[] { "1.0" });
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// MainForm with the default template opened through Open Default Template.
        /// </summary>
        public static MainForm FormWithDefault()
        {
            MainForm form = NewForm();
            using (new TemplateEditorModals(PickFile(DefaultTemplate)))
            {
                Call(form, "installDefaultMenuItem_Click", null, EventArgs.Empty);
            }
            return form;
        }

        /// <summary>
        /// A legacy ACE folder: Configs/DEMO.CFG (template BASE with root object MAIN) and the
        /// objects MAIN.ODF and PUMP.ODF (icon PUMPX.ICO kept beside them) in OBJECTS.ACE.
        /// </summary>
        public static string LegacyFolder()
        {
            string folder = TestEnvironment.NewFolder();
            string config = Path.Combine(folder, "Configs", "DEMO.CFG");
            string objects = Path.Combine(folder, "OBJECTS.ACE");
            Directory.CreateDirectory(config);
            Directory.CreateDirectory(objects);
            File.WriteAllText(Path.Combine(config, "DEMO.CFG"), "[Configuration]\nTDFFile=DEMO.TDF\nOriginalTDFFile=BASE.TDF\n");
            File.WriteAllText(Path.Combine(config, "DEMO.TDF"), "[Template]\nHelpText=Demo\nUFFName=DEMO.UFF\nUFF=YES\nObject0000=Main\n[Main]\nParent=ROOT\nODFFile=MAIN.ODF\n");
            File.WriteAllText(Path.Combine(objects, "MAIN.ODF"), "[Object]\nIconFile=GENERIC.ICO\nDownFile=MAIN.DAT\nProperty0000=Speed\n[Speed]\nDataType=UINT16\nMinValue=0\nMaxValue=100\nValue=5\n");
            File.WriteAllText(Path.Combine(objects, "PUMP.ODF"), "[Object]\nIconFile=PUMPX.ICO\nDownFile=PUMP#.DAT\nMinInstance=1\nMaxInstance=4\nProperty0000=Flow\n[Flow]\nDataType=UINT16\nValue=1\n");
            File.WriteAllBytes(Path.Combine(objects, "pumpx.ico"), IconBytes());
            return folder;
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        public static T Get<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
                PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (property != null)
                {
                    return (T)property.GetValue(target);
                }
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        public static void Set(object target, string name, object value)
        {
            FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field != null)
            {
                field.SetValue(target, value);
            }
            else
            {
                target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
            }
        }

        /// <summary>
        /// Answers a Mono file dialog with a full path.
        /// </summary>
        public static Action<Form> PickFile(string path)
        {
            return form =>
            {
                List<Control> controls = All(form);
                controls.OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                controls.OfType<Button>().First(button => button.Text == "Open" || button.Text == "Save").PerformClick();
            };
        }

        /// <summary>
        /// Answers a Mono folder browser with a folder.
        /// </summary>
        public static Action<Form> PickFolder(string path)
        {
            return form =>
            {
                Set(Get<FolderBrowserDialog>(form, "owner"), "selectedPath", path);
                form.DialogResult = DialogResult.OK;
            };
        }

        public static Action<Form> Press(DialogResult result)
        {
            return form => form.DialogResult = result;
        }

        /// <summary>
        /// Runs a dialog's OK handler.
        /// </summary>
        public static void Ok(Form dialog)
        {
            Call(dialog, "okButton_Click", null, EventArgs.Empty);
        }

        private static List<Control> All(Control parent)
        {
            List<Control> controls = new List<Control>();
            foreach (Control control in parent.Controls)
            {
                controls.Add(control);
                controls.AddRange(All(control));
            }
            return controls;
        }
    }

    /// <summary>
    /// While alive, answers each modal form that appears with the next answer in turn. A modal form
    /// with no answer left, or an answer that fails, is cancelled, and Dispose then throws, so a test
    /// never hangs on a dialog.
    /// </summary>
    internal sealed class TemplateEditorModals : IDisposable
    {
        private readonly Queue<Action<Form>> answers;
        private readonly HashSet<Form> seen = new HashSet<Form>();
        private readonly Timer timer = new Timer();
        private Exception error;

        public TemplateEditorModals(params Action<Form>[] answers)
        {
            this.answers = new Queue<Action<Form>>(answers);
            timer.Interval = 50;
            timer.Tick += Tick;
            timer.Start();
        }

        private void Tick(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form.Modal && form.Visible && seen.Add(form))
                {
                    // Answered from the message loop, not inside the tick, so a dialog the answer
                    // opens is seen by a later tick.
                    Action<Form> answer = answers.Count > 0 ? answers.Dequeue() : null;
                    form.BeginInvoke((MethodInvoker)(() => Answer(form, answer)));
                }
            }
        }

        private void Answer(Form form, Action<Form> answer)
        {
            try
            {
                if (answer == null)
                {
                    throw new InvalidOperationException("Unexpected dialog: " + form.Text);
                }
                answer(form);
            }
            catch (Exception ex)
            {
                error = error ?? ex;
                form.DialogResult = DialogResult.Cancel;
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
            if (error != null)
            {
                throw new InvalidOperationException("Dialog answer failed: " + error.Message, error);
            }
            if (answers.Count > 0)
            {
                throw new InvalidOperationException(answers.Count + " expected dialog(s) never appeared");
            }
        }
    }
}
