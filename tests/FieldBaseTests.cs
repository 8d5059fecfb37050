/*
 * Checks the field editor controls that ConfigForm builds from the default template's fields:
 * which control type each field gets, what it shows, how an edit reaches the configuration field,
 * how errors appear and how empty values are defaulted. Each test makes a fresh node instance and
 * calls the form's non-public CreateFieldControl by reflection, with a handler counting
 * FieldChanged. The helpers reach the editor, label and tooltip by their child control names, so
 * they depend on that internal layout. Errors are read from the label's red color and its tooltip
 * text, never from a dialog.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ConfigEditor;
using EvvoNia;
using FieldBase;
using Xunit;

namespace ACE.Tests
{
    /// <summary>
    /// The field controls of FieldBase, made by ConfigForm.CreateFieldControl from the default
    /// template's fields. No form is shown, so no Validating (and no MessageBox) is ever reached.
    /// </summary>
    public class FieldBaseTests : IDisposable
    {
        /// <summary>
        /// Reaches both public and non-public instance members, so the tests can call ConfigForm's
        /// internals and read FieldBase's private fields.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private readonly AceTemplate template = new AceTemplate();
        private readonly ConfigForm form;
        /// <summary>
        /// Counts FieldChanged from controls made by Create; xUnit builds a new instance for each
        /// test, so it starts at zero in every test.
        /// </summary>
        private int changes;

        public FieldBaseTests()
        {
            // Every test relies on this template's System and Channel node types and on their
            // field limits and defaults.
            template.ParseFromXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default", "Default.xml"));
            // The form is never shown; it only owns CreateFieldControl and the change log that the
            // defaulting test reads.
            form = new ConfigForm(TestEnvironment.NewFolder(), new ImageList(), new ApplicationSettings(), false, null, 16);
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// The configuration field of a new instance of the node type, and its control as
        /// ConfigForm makes it (value set first when given).
        /// </summary>
        private FieldBase.FieldBase Create(string nodeType, string name, string value, out AceCfgObjectField cfgField)
        {
            AceNodeType type = template.FindNodeOfType(nodeType);
            // Instance 1 under "ROOT"; Find returns null for an unknown name, so a misspelled
            // field fails later with a null reference.
            cfgField = type.CreateInstance(nodeType, 1, "ROOT").Fields.Find(f => f.Name == name);
            // The value is set before the control is built, so the control sees it at
            // construction; this is how an empty value reaches the defaulting code.
            if (value != null)
            {
                cfgField.Value = value;
            }
            // The null first argument and the trailing 0 are passed as they stand; the middle two
            // are the field and its template definition.
            FieldBase.FieldBase control = (FieldBase.FieldBase)typeof(ConfigForm).GetMethod("CreateFieldControl", Any)
                .Invoke(form, new object[] { null, cfgField, type.FindFieldOfType(name), 0 });
            // Attached only after construction, so nothing raised while the control is built is
            // counted; tests expecting zero depend on this.
            control.FieldChanged += (s, e) => changes++;
            return control;
        }

        private static Control Editor(FieldBase.FieldBase control)
        {
            // The editor is the first child of panel1: a text box, combo box or button, depending
            // on the field type.
            return control.Controls["panel1"].Controls[0];
        }

        private static void Edit(FieldBase.FieldBase control, string shown)
        {
            // A combo box is driven by the index of the shown text; a name that is not among its
            // items gives index -1, which clears the selection.
            ComboBox comboBox = Editor(control) as ComboBox;
            if (comboBox != null)
            {
                comboBox.SelectedIndex = comboBox.Items.IndexOf(shown);
            }
            else
            {
                Editor(control).Text = shown;
            }
        }

        private static string Error(FieldBase.FieldBase control)
        {
            Control name = control.Controls["LabelName"];
            // The private toolTipHelp tooltip carries the error text on the name label.
            ToolTip toolTip = (ToolTip)typeof(FieldBase.FieldBase).GetField("toolTipHelp", Any).GetValue(control);
            // A red label marks an error; otherwise the result is string.Empty, which the
            // valid-state assertions compare against.
            return name.ForeColor == System.Drawing.Color.Red ? toolTip.GetToolTip(name) : string.Empty;
        }

        private static void AddRow(AceCfgObjectField table, string point, string tag)
        {
            // Column 0 holds the point and column 1 the tag; both lists grow together so row i
            // stays aligned across columns.
            table.TableColumns[0].Values.Add(point);
            table.TableColumns[1].Values.Add(tag);
        }

        [Theory]
        [InlineData("System", "SiteName", typeof(FieldText), "SITE", "SITE")]
        [InlineData("System", "Address", typeof(FieldIpAddress), "192.168.0.1", "192.168.0.1")]
        [InlineData("System", "Timeout", typeof(FieldNumber), "30", "30")]
        [InlineData("System", "Mode", typeof(FieldSelection), "0", "Off")]
        [InlineData("Channel", "Enabled", typeof(FieldNumber), "1", "1")]
        [InlineData("Channel", "Points", typeof(FieldTable), "", "Edit Table (1)")]
        public void FieldBaseShowsValueAndName(string nodeType, string name, Type controlType, string value, string shown)
        {
            AceCfgObjectField cfgField;
            FieldBase.FieldBase control = Create(nodeType, name, null, out cfgField);
            // Only the table field has a table; one row makes its button read "Edit Table (1)".
            if (cfgField.HasTable)
            {
                AddRow(cfgField, "5", "T5");
            }
            control.Width = 400;
            control.SplitterWidth = 150;
            // The control is never shown, so layout is forced to place panel1 at the 150-pixel
            // splitter before its Left is checked.
            control.Controls["panel1"].PerformLayout();

            Assert.IsType(controlType, control);
            Assert.Equal(name, control.FieldName);
            Assert.Equal(name, control.Controls["LabelName"].Text);
            // For Mode the stored "0" shows as "Off"; for Points FieldValue is empty while the
            // button shows the row count.
            Assert.Equal(value, control.FieldValue);
            Assert.Equal(shown, Editor(control).Text);
            Assert.Equal(150, control.Controls["panel1"].Left);
            Assert.Equal(string.Empty, Error(control));
            // The template defaults already fill these values, so nothing is defaulted here.
            Assert.False(control.defaulted);
            Assert.Equal(0, changes);
        }

        [Theory]
        [InlineData("SiteName", "PLANT", "PLANT")]
        [InlineData("Address", "10.0.0.7", "10.0.0.7")]
        [InlineData("Timeout", "600", "600")]
        [InlineData("Mode", "Automatic", "2")]
        public void FieldBaseEditWritesConfigurationAndRaisesFieldChanged(string name, string typed, string stored)
        {
            AceCfgObjectField cfgField;
            FieldBase.FieldBase control = Create("System", name, null, out cfgField);

            // For example, choosing "Automatic" in Mode stores its option number "2".
            Edit(control, typed);

            Assert.Equal(stored, cfgField.Value);
            Assert.Equal(stored, control.FieldValue);
            Assert.Equal(1, changes);
        }

        [Theory]
        [InlineData("Timeout", "", "invalid format for data type: UINT16", "1")]
        [InlineData("Timeout", "601", "must be no more than 600", "600")]
        [InlineData("Timeout", "0", "must be at least 1", "1")]
        [InlineData("SiteName", "A site name of 33 characters long", "between 1 and 32 characters", "A site name of 32 characters lon")]
        [InlineData("SiteName", "", "between 1 and 32 characters", "S")]
        [InlineData("Address", "192.168.0.x", "not represent a valid TCP/IP address", "127.0.0.1")]
        public void FieldBaseInvalidEntryShowsErrorAndValidOneClearsIt(string name, string bad, string error, string good)
        {
            AceCfgObjectField cfgField;
            FieldBase.FieldBase control = Create("System", name, null, out cfgField);

            // The bad text is still written to the configuration field; only the label turns red.
            // For example, "601" exceeds Timeout's maximum of 600.
            Edit(control, bad);
            Assert.Contains(error, Error(control));
            Assert.Equal(bad, cfgField.Value);

            // The good values sit on the limits (1 and 600 for Timeout, 32 characters for
            // SiteName), so a boundary value counts as valid.
            Edit(control, good);
            Assert.Equal(string.Empty, Error(control));
            Assert.Equal(good, cfgField.Value);
            // Both edits raise FieldChanged, the invalid one as well.
            Assert.Equal(2, changes);
        }

        [Fact]
        public void FieldBaseSelectionKeepsUnknownStoredValueAndReportsIt()
        {
            AceCfgObjectField cfgField;
            // "7" is not one of Mode's options and is set before the control is built.
            FieldBase.FieldBase control = Create("System", "Mode", "7", out cfgField);

            // The combo shows the unknown stored value as raw text instead of dropping it, and the
            // stored value is left unchanged.
            Assert.Equal("7", Editor(control).Text);
            Assert.Equal("7", control.FieldValue);
            Assert.Contains("\"7\" is not one of the options", Error(control));
            Assert.Equal(0, changes);

            Edit(control, "Manual");
            Assert.Equal("1", cfgField.Value);
            Assert.Equal(string.Empty, Error(control));
            Assert.Equal(1, changes);
        }

        [Theory]
        [InlineData("Timeout", "", true, "30")]
        [InlineData("Timeout", "45", false, "45")]
        [InlineData("SiteName", "", true, "SITE")]
        [InlineData("Mode", "", true, "0")]
        public void FieldBaseDefaultsEmptyValue(string name, string value, bool defaulted, string expected)
        {
            AceCfgObjectField cfgField;
            // For example, an empty Timeout becomes the template default "30" and logs "Defaulted
            // value of Timeout to 30"; "45" is kept and logs nothing.
            FieldBase.FieldBase control = Create("System", name, value, out cfgField);

            Assert.Equal(defaulted, control.defaulted);
            Assert.Equal(expected, cfgField.Value);
            Assert.Equal(expected, control.FieldValue);
            Assert.Equal(defaulted, form.changeLog.Contains("Defaulted value of " + name + " to " + expected));
            // Zero only shows that nothing was raised after construction, because the handler is
            // attached once the control is built.
            Assert.Equal(0, changes);
        }

        [Fact]
        public void FieldBaseTableButtonRaisesOnTableEditAndCountsRows()
        {
            AceNodeType type = template.FindNodeOfType("Channel");
            AceFieldDefinition fieldTemplate = type.FindFieldOfType("Points");
            AceCfgObjectField cfgField = type.CreateInstance("Channel", 1, "ROOT").Fields.Find(f => f.Name == "Points");
            AceConfiguration configuration = new AceConfiguration();
            // Built directly rather than through the form, so OnTableEdit can be subscribed and
            // the configuration it is given can be checked by identity.
            FieldTable table = new FieldTable(configuration, fieldTemplate, cfgField);
            Button button = (Button)Editor(table);
            object[] raised = null;
            // Adding two rows inside the handler imitates a table edit made while the event is
            // being handled.
            table.OnTableEdit += (c, t, f, b) =>
            {
                raised = new object[] { c, t, f, b };
                AddRow(f, "1", "A");
                AddRow(f, "2", "B");
            };

            button.PerformClick();
            // After the layout pass the button text counts the two rows added in the handler.
            table.Controls["panel1"].PerformLayout();

            Assert.Equal(new object[] { configuration, fieldTemplate, cfgField, button }, raised);
            Assert.Equal("Edit Table (2)", button.Text);

            // ConfigForm logs the value on entering and leaving every field, a table too.
            typeof(ConfigForm).GetMethod("OnFieldEnter", Any).Invoke(form, new object[] { table, EventArgs.Empty });
            // An enter followed by a leave with no change between them must log no "Changed
            // Points" entry.
            typeof(ConfigForm).GetMethod("OnFieldLeave", Any).Invoke(form, new object[] { table, EventArgs.Empty });
            Assert.DoesNotContain("Changed Points", form.changeLog);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FieldBaseTableHelpListsColumnsWithLimits(bool mismatch)
        {
            AceCfgObjectField cfgField;
            FieldBase.FieldBase control = Create("Channel", "Points", null, out cfgField);
            if (mismatch)
            {
                // The template types this column as STRING, so setting the configuration column to
                // UINT16 produces the mismatch note.
                cfgField.TableColumns[1].DataType = AceFieldTypes.UINT16;
            }

            string help = control.GetHelpText();

            Assert.Contains("Points of the channel", help);
            // The limits and type shown come from the template's column definitions.
            Assert.Contains("Column 1: Point" + Environment.NewLine + "  [MinVal: 0, MaxVal: 1000]  (UINT16)", help);
            Assert.Contains("Column 2: Tag" + Environment.NewLine + "  [MinChars: 0, MaxChars: 9]  (" + cfgField.TableColumns[1].DataType + ")", help);
            Assert.Equal(mismatch, help.Contains(">> NOTE!!! TEMPLATE MISMATCH: STRING"));
            // The note names the template's type, never the configuration's.
            Assert.DoesNotContain("TEMPLATE MISMATCH: UINT16", help);
        }
    }
}
