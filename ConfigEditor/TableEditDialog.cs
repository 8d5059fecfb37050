/*
 * Edits one table-valued configuration field in a grid, with one column per column of the
 * template's table definition and one row per index into the configuration columns' value lists.
 * The constructor reconciles the configuration's columns with the template: it adds missing ones,
 * renames others through stored aliases, or asks the user to map or remove each unmatched column.
 * Load restores the saved window geometry, builds and fills the grid, and only then starts
 * tracking edits. Row buttons, clipboard copy and paste, and CSV import and export all work on the
 * grid. OK writes the grid back into the configuration, and public flags report what changed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvvoNia;
using Microsoft.VisualBasic.FileIO;

namespace ConfigEditor
{
    /// <summary>
    /// field table edit dialog
    /// </summary>
    public class TableEditDialog : Form
    {
      /// <summary>
      /// Template definition of the table field; TableDefinition[i] describes grid column i and
      /// supplies its options, defaults, header color and validation.
      /// </summary>
      private AceFieldDefinition       fieldTemplate;
      /// <summary>
      /// Configuration data being edited. Each entry of TableColumns holds one column's cell
      /// strings in Values, indexed by row, plus a saved column width; the field itself also keeps
      /// the saved window geometry.
      /// </summary>
      private AceCfgObjectField        fieldConfiguration;
      /// <summary>
      /// Hard errors in CellValidating are rejected whatever this flag says; it only decides
      /// whether soft errors need the user's confirmation.
      /// </summary>
      private bool                     AllowMinorErrors; // true to allow soft errors (non-critical)
      /// <summary>
      /// Row index of the last cell entered. It is -1 before any cell is entered and again after
      /// the last row is deleted; Delete, Insert and Append act on it.
      /// </summary>
      private int                      selection = -1;
      /// <summary>
      /// Background given to cells the user changed, and to cells whose loaded or imported value
      /// was replaced with a default option key.
      /// </summary>
      public  Color                    fieldModifiedColor = Color.FromArgb(255, 220, 205);
      /// <summary>
      /// Set when the template has no table definition, or when a configuration column stays
      /// unmatched because the mapping dialog was cancelled or nothing was chosen.
      /// </summary>
      public bool badTemplate;
      /// <summary>
      /// When true, Load moves the window to (15, 15) after restoring the saved geometry; the
      /// screen clamping still applies afterwards.
      /// </summary>
      private bool                     resetLocation;
      /// <summary>
      /// View-only mode: Load hides the editing, import, export and OK buttons, and Cancel closes
      /// without prompting.
      /// </summary>
      private bool                     nonEditable;

      /// <summary>
      /// Searched by AddGridColumns for the nodes that feed dynamic option lists; its
      /// Properties.Name ends the window title.
      /// </summary>
      private AceConfiguration configuration;
      /// <summary>
      /// Its DefaultProperties.mismatchedProperties maps a field name with spaces removed to pairs
      /// of (configuration column name, template column name). The constructor both reads and
      /// extends these pairs.
      /// </summary>
      private AceTemplate template;
      /// <summary>
      /// Shown in brackets in the window title.
      /// </summary>
      private string selectedObjectName;

    /// <summary>
    /// Repairs the configuration's columns before any grid exists, so Load can pair grid columns
    /// with template and configuration columns by index. Adding a column sets configAltered and
    /// columnsAltered, removing one sets both as well, and recording a new alias sets
    /// templateAltered. Message boxes and the mapping dialog may appear during construction.
    /// </summary>
    public TableEditDialog(AceConfiguration config, AceTemplate tmplt, AceFieldDefinition fieldTemplate,
          AceCfgObjectField fieldConfiguration, bool allowMinorErrors, bool resetLoc, bool nonEdit, string objName) {
      InitializeComponent();
      resetLocation = resetLoc;
      nonEditable = nonEdit;
      this.fieldConfiguration  = fieldConfiguration;
      this.fieldTemplate       = fieldTemplate;
      this.AllowMinorErrors    = allowMinorErrors;
      this.configuration = config;
      this.template = tmplt;
      this.selectedObjectName = objName;

      // With no table definition the constructor stops here. Load's AddGridColumns also sees the
      // null definition and returns false, so the grid stays empty.
      if (this.fieldTemplate.TableDefinition == null) 
      {
        this.badTemplate = true;
        return;
      }

      // Missing columns are only looked for when the template has more columns than the
      // configuration. Equal counts with different names are handled by the scan further down.
      if (this.fieldTemplate.TableDefinition.Count > this.fieldConfiguration.TableColumns.Count)
      {
        for (int ii = 0; ii < this.fieldTemplate.TableDefinition.Count; ii++)
        {
          AceFieldDefinition column = this.fieldTemplate.TableDefinition[ii];

          string templatealias = "";
          List<KeyValuePair<string, string>> aliasList;
          // An alias pair whose Value is this template column gives the configuration-side name
          // the column may appear under. If several pairs match, the last one wins.
          if (template.DefaultProperties.mismatchedProperties.TryGetValue(fieldConfiguration.Name.Replace(" ", ""), out aliasList))
          {
            foreach (KeyValuePair<string, string> kvp in aliasList)
            {
              if (column.Name.Equals(kvp.Value, StringComparison.CurrentCultureIgnoreCase))
              {
                templatealias = kvp.Key;
              }
            }
          }

          bool found = false;
          // The search starts at ii, not 0. Example: with template [A, B] and configuration [B],
          // at ii = 0 A is not found, so a new A is inserted at 0, giving [A, B]; at ii = 1, B is
          // found at index 1.
          for (int k = ii; k < this.fieldConfiguration.TableColumns.Count; k++)
          {
            if (this.fieldConfiguration.TableColumns[k].Name.Equals(column.Name, StringComparison.CurrentCultureIgnoreCase) ||
              this.fieldConfiguration.TableColumns[k].Name.Equals(templatealias, StringComparison.CurrentCultureIgnoreCase))
            {
              found = true;
              break;
            }
          }

          if (!found)
          {
            AceCfgObjectField newValue = column.CreateInstance();
            // Adds one default value per existing row, taking the row count from the first
            // configuration column. A table with no columns yet has no rows.
            foreach (string str in this.fieldConfiguration.TableColumns.Count > 0 ? this.fieldConfiguration.TableColumns[0].Values : new List<string>())
            {
              newValue.Values.Add(column.DefaultValue);
            }
            // Inserting at ii equal to the count already appends, so Add is only reached once ii
            // has run past the end.
            if (ii > this.fieldConfiguration.TableColumns.Count)
            {
              this.fieldConfiguration.TableColumns.Add(newValue);
            }
            else
            {
              this.fieldConfiguration.TableColumns.Insert(ii, newValue);
            }
            // columnsAltered marks structural changes, meaning columns added or removed. Unlike
            // configAltered, it is not cleared when the user discards changes.
            configAltered = true;
            columnsAltered = true;
            MessageBox.Show("Added column " + column.Name + " from template.");
          }
        }
      }


      // Removing a column shifts the indexes of this scan, so a removal sets rescan, breaks out and
      // restarts from the first column. Renames and skipped columns do not restart it.
      bool rescan = true;
      while (rescan)
      {
        rescan = false;
        // A configuration column is accepted when any template column has the same name, ignoring
        // case.
        for (int i = 0; i < this.fieldConfiguration.TableColumns.Count; i++)
        {
          AceCfgObjectField outerValue = this.fieldConfiguration.TableColumns[i];
          bool gotone = false;
          for (int j = 0; j < this.fieldTemplate.TableDefinition.Count; j++)
          {
            if (this.fieldTemplate.TableDefinition[j].Name.Equals(outerValue.Name, StringComparison.CurrentCultureIgnoreCase))
            {
              gotone = true;
              break;
            }
          }

          if (!gotone)
          {
            bool foundmatch = false;
            List<KeyValuePair<string, string>> aliasList = null;
            // Known aliases are tried first, matched case-sensitively on the configuration name. A
            // match renames the column to its template name without asking the user.
            if (template.DefaultProperties.mismatchedProperties.TryGetValue(fieldConfiguration.Name.Replace(" ", ""), out aliasList))
            {
              foreach (KeyValuePair<string, string> kvp in aliasList)
              {
                if (kvp.Key == outerValue.Name)
                {
                  outerValue.Name = kvp.Value;
                  MessageBox.Show("Change mismatched property " + kvp.Key + " to " + kvp.Value + " based on template.");
                  this.fieldConfiguration.TableColumns[i].Name = kvp.Value;
                  foundmatch = true;
                  this.configAltered = true;
                  break;
                }
              }
            }

            if (!foundmatch)
            {
              // No alias applies, so the user picks which template column this configuration
              // column corresponds to, or removes it.
              using (TemplateNodeChooser dialog = new TemplateNodeChooser())
              {
                dialog.InfoLabel.Text =
                      "Template does not include the table column: " + outerValue.Name + ". Please select the template property that matches this configuration."
                      + Environment.NewLine + "  WARNING: This operation will modify the template XML file! If you are not sure which matching property to choose,"
                      + " click Cancel to exit. This configuration may not be usable on your device until all properties are matched correctly."
                      ;

                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                // Candidates are template columns whose name is not already used by a
                // configuration column. This check is case-sensitive, unlike the matching above.
                List<string> availableTemplateColumns = new List<string>();
                foreach (AceFieldDefinition columnCfg in this.fieldTemplate.TableDefinition)
                {
                  bool found = false;
                  foreach (AceCfgObjectField column2 in this.fieldConfiguration.TableColumns)
                  {
                    if (column2.Name.Equals(columnCfg.Name))
                    {
                      found = true;
                      break;
                    }
                  }
                  if (!found)
                  {
                    availableTemplateColumns.Add(columnCfg.Name);
                  }
                }

                dialog.buttonCancel.Visible = true;

                // Template columns that are already the target of an alias for this field are
                // withdrawn from the candidates.
                if (availableTemplateColumns.Count > 0)
                {
                  List<string> aliases = new List<string>();
                  foreach (string atc in availableTemplateColumns)
                  {
                    List<KeyValuePair<string, string>> aliasList2 = null;
                    if (template.DefaultProperties.mismatchedProperties.TryGetValue(fieldConfiguration.Name.Replace(" ", ""), out aliasList2))
                    {
                      foreach (KeyValuePair<string, string> kvp in aliasList2)
                      {
                        if (kvp.Value == atc)
                        {
                          aliases.Add(atc);
                          break;
                        }
                      }
                    }
                  }
                  if (aliases.Count > 0)
                  {
                    foreach (string alias in aliases)
                    {
                      availableTemplateColumns.Remove(alias);
                    }
                  }
                }
                // With no candidates, the list holds only Remove or nothing at all. An empty list
                // leaves the combo text empty, which is handled like a cancel below.
                if (availableTemplateColumns.Count == 0)
                {
                  dialog.InfoLabel.Text = "Template missing the table column: " + outerValue.Name + ". No columns are available for it, please correct this before continuing.";
                }

                availableTemplateColumns.Sort();
                foreach (var ell in availableTemplateColumns)
                {
                  list.Add(new KeyValuePair<string, string>(ell, ell));
                }

                // Remove is offered only while the configuration has more columns than the
                // template, so this dialog never brings the configuration below the template's
                // column count.
                if (this.fieldTemplate.TableDefinition.Count < this.fieldConfiguration.TableColumns.Count)
                {
                  list.Insert(0, new KeyValuePair<string, string>("Remove", "Remove"));
                }

                dialog.NodeComboBox.DataSource = null;
                // Each item has the column name as both Key and Value, so the combo text read
                // after the dialog is the chosen name.
                dialog.NodeComboBox.DataSource = list;
                dialog.NodeComboBox.DisplayMember = "Key";
                dialog.NodeComboBox.ValueMember = "Value";

                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.Owner = this.Owner;

                // Any confirmed choice marks the configuration altered, whether it renames the
                // column or removes it.
                if ((dialog.ShowDialog() == DialogResult.OK) && (dialog.NodeComboBox.Text.Length > 0))
                {
                  this.configAltered = true;
                  string strMatch = dialog.NodeComboBox.Text;
                  if (!strMatch.Equals("Remove"))
                  {
                    List<KeyValuePair<string, string>> aliasListMatch = null;
                    // The new pair is stored so later openings rename this column automatically in
                    // the alias step above. An existing pair for the same configuration name is
                    // left as it is.
                    if (template.DefaultProperties.mismatchedProperties.TryGetValue(fieldConfiguration.Name.Replace(" ", ""), out aliasListMatch))
                    {
                      bool foundmatch2 = false;
                      foreach (KeyValuePair<string, string> kvp in aliasListMatch)
                      {
                        if (kvp.Key == outerValue.Name)
                        {
                          foundmatch2 = true;
                          break;
                        }
                      }
                      if (!foundmatch2)
                      {
                        KeyValuePair<string, string> newMatch = new KeyValuePair<string, string>(outerValue.Name, strMatch);
                        aliasListMatch.Add(newMatch);
                        this.templateAltered = true;
                      }
                    }
                    else
                    {
                      List<KeyValuePair<string, string>> newaliasList = new List<KeyValuePair<string, string>>();
                      KeyValuePair<string, string> newMatch = new KeyValuePair<string, string>(outerValue.Name, strMatch);
                      newaliasList.Add(newMatch);
                      template.DefaultProperties.mismatchedProperties.Add(fieldConfiguration.Name.Replace(" ", ""), newaliasList);
                      this.templateAltered = true;
                    }
                    // Renaming keeps the column count, so continue moves on to the next column
                    // without a rescan.
                    outerValue.Name = strMatch;
                    continue;

                  }
                  // Removal changes the column count, so rescan = true restarts the scan.
                  this.fieldConfiguration.TableColumns.RemoveAt(i);
                  this.configAltered = true;
                  this.columnsAltered = true;
                  rescan = true;
                  break;
                }
                // Reached only when the mapping dialog is cancelled or nothing is chosen. The
                // column keeps its unmatched name and the scan goes on with the next column.
                this.badTemplate = true;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds the title from the field name, the object name in brackets and the configuration
    /// name. It adds the word table only when the field name lacks it, and a trailing asterisk once
    /// configAltered is set. Example: field Speeds, object Unit1 and configuration Main give
    /// "Speeds table [Unit1] - Main".
    /// </summary>
    private void SetTableFormTitle () {
        if (fieldConfiguration.Name.ToLower().Contains("table"))
        {
          this.Text = string.Format ("{0} [{1}] - {2}", fieldConfiguration.Name, selectedObjectName, configuration.Properties.Name);
        } 
        else 
        {
          this.Text = string.Format ("{0} table [{1}] - {2}", fieldConfiguration.Name, selectedObjectName, configuration.Properties.Name);
        }
        if (configAltered)
        {
          this.Text = this.Text + " *";
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && this.components != null) {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Windows Forms Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
      this.panel1 = new System.Windows.Forms.Panel();
      this.buttonImport = new System.Windows.Forms.Button();
      this.ExportButton = new System.Windows.Forms.Button();
      this.LabelSelection = new System.Windows.Forms.Label();
      this.ButtonCancel = new System.Windows.Forms.Button();
      this.OkButton = new System.Windows.Forms.Button();
      this.AppendButton = new System.Windows.Forms.Button();
      this.InsertButton = new System.Windows.Forms.Button();
      this.DeleteButton = new System.Windows.Forms.Button();
      this.DataGrid = new System.Windows.Forms.DataGridView();
      this.contextTableMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.copyTableMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.pasteReplaceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.pasteAppendMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.DataGrid)).BeginInit();
      this.contextTableMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.buttonImport);
      this.panel1.Controls.Add(this.ExportButton);
      this.panel1.Controls.Add(this.LabelSelection);
      this.panel1.Controls.Add(this.ButtonCancel);
      this.panel1.Controls.Add(this.OkButton);
      this.panel1.Controls.Add(this.AppendButton);
      this.panel1.Controls.Add(this.InsertButton);
      this.panel1.Controls.Add(this.DeleteButton);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panel1.Location = new System.Drawing.Point(0, 248);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(690, 44);
      this.panel1.TabIndex = 0;
      // 
      // buttonImport
      // 
      this.buttonImport.Location = new System.Drawing.Point(336, 9);
      this.buttonImport.Name = "buttonImport";
      this.buttonImport.Size = new System.Drawing.Size(75, 23);
      this.buttonImport.TabIndex = 6;
      this.buttonImport.Text = "I&mport CSV";
      this.buttonImport.UseVisualStyleBackColor = true;
      this.buttonImport.Click += new System.EventHandler(this.ImportButton_Click);
      // 
      // ExportButton
      // 
      this.ExportButton.Location = new System.Drawing.Point(255, 9);
      this.ExportButton.Name = "ExportButton";
      this.ExportButton.Size = new System.Drawing.Size(75, 23);
      this.ExportButton.TabIndex = 5;
      this.ExportButton.Text = "&Export CSV";
      this.ExportButton.UseVisualStyleBackColor = true;
      this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
      // 
      // LabelSelection
      // 
      this.LabelSelection.AutoSize = true;
      this.LabelSelection.Location = new System.Drawing.Point(417, 14);
      this.LabelSelection.Name = "LabelSelection";
      this.LabelSelection.Size = new System.Drawing.Size(0, 13);
      this.LabelSelection.TabIndex = 0;
      // 
      // ButtonCancel
      // 
      this.ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.ButtonCancel.Location = new System.Drawing.Point(603, 9);
      this.ButtonCancel.Name = "ButtonCancel";
      this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
      this.ButtonCancel.TabIndex = 1;
      this.ButtonCancel.Text = "&Cancel";
      this.ButtonCancel.UseVisualStyleBackColor = true;
      this.ButtonCancel.Click += new System.EventHandler(this.CancelButton_Click);
      // 
      // OkButton
      // 
      this.OkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.OkButton.Location = new System.Drawing.Point(522, 9);
      this.OkButton.Name = "OkButton";
      this.OkButton.Size = new System.Drawing.Size(75, 23);
      this.OkButton.TabIndex = 0;
      this.OkButton.Text = "&OK";
      this.OkButton.UseVisualStyleBackColor = true;
      this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
      // 
      // AppendButton
      // 
      this.AppendButton.Location = new System.Drawing.Point(174, 9);
      this.AppendButton.Name = "AppendButton";
      this.AppendButton.Size = new System.Drawing.Size(75, 23);
      this.AppendButton.TabIndex = 4;
      this.AppendButton.Text = "&Append End";
      this.AppendButton.UseVisualStyleBackColor = true;
      this.AppendButton.Click += new System.EventHandler(this.AppendButton_Click);
      // 
      // InsertButton
      // 
      this.InsertButton.Location = new System.Drawing.Point(93, 9);
      this.InsertButton.Name = "InsertButton";
      this.InsertButton.Size = new System.Drawing.Size(75, 23);
      this.InsertButton.TabIndex = 3;
      this.InsertButton.Text = "&Insert Before";
      this.InsertButton.UseVisualStyleBackColor = true;
      this.InsertButton.Click += new System.EventHandler(this.InsertButton_Click);
      // 
      // DeleteButton
      // 
      this.DeleteButton.Location = new System.Drawing.Point(12, 9);
      this.DeleteButton.Name = "DeleteButton";
      this.DeleteButton.Size = new System.Drawing.Size(75, 23);
      this.DeleteButton.TabIndex = 2;
      this.DeleteButton.Text = "&Delete Row";
      this.DeleteButton.UseVisualStyleBackColor = true;
      this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
      // 
      // DataGrid
      // 
      this.DataGrid.AllowUserToAddRows = false;
      this.DataGrid.AllowUserToResizeRows = false;
      dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.DataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
      this.DataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.DataGrid.ContextMenuStrip = this.contextTableMenu;
      dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
      dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
      dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this.DataGrid.DefaultCellStyle = dataGridViewCellStyle2;
      this.DataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.DataGrid.EnableHeadersVisualStyles = false;
      this.DataGrid.Location = new System.Drawing.Point(0, 0);
      this.DataGrid.MultiSelect = false;
      this.DataGrid.Name = "DataGrid";
      dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.DataGrid.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
      this.DataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
      this.DataGrid.Size = new System.Drawing.Size(690, 248);
      this.DataGrid.TabIndex = 0;
      this.DataGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataGrid_KeyEvent);
      this.DataGrid.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGrid_CellEnter);
      this.DataGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.DataGrid_CellValidating);
      this.DataGrid.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.DataGrid_RowPostPaint);
      // 
      // contextTableMenu
      // 
      this.contextTableMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyTableMenuItem,
            this.pasteReplaceMenuItem,
            this.pasteAppendMenuItem});
      this.contextTableMenu.Name = "contextTableMenu";
      this.contextTableMenu.Size = new System.Drawing.Size(226, 70);
      // 
      // copyTableMenuItem
      // 
      this.copyTableMenuItem.Name = "copyTableMenuItem";
      this.copyTableMenuItem.Size = new System.Drawing.Size(225, 22);
      this.copyTableMenuItem.Text = "Copy Table";
      this.copyTableMenuItem.Click += new System.EventHandler(this.copyTableMenuItem_Click);
      // 
      // pasteReplaceMenuItem
      // 
      this.pasteReplaceMenuItem.Name = "pasteReplaceMenuItem";
      this.pasteReplaceMenuItem.Size = new System.Drawing.Size(225, 22);
      this.pasteReplaceMenuItem.Text = "Paste Table (over-write data)";
      this.pasteReplaceMenuItem.Click += new System.EventHandler(this.pasteReplaceMenuItem_Click);
      // 
      // pasteAppendMenuItem
      // 
      this.pasteAppendMenuItem.Name = "pasteAppendMenuItem";
      this.pasteAppendMenuItem.Size = new System.Drawing.Size(225, 22);
      this.pasteAppendMenuItem.Text = "Paste Table (append data)";
      this.pasteAppendMenuItem.Click += new System.EventHandler(this.pasteAppendMenuItem_Click);
      // 
      // TableEditDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(690, 292);
      this.ControlBox = false;
      this.Controls.Add(this.DataGrid);
      this.Controls.Add(this.panel1);
      this.MinimumSize = new System.Drawing.Size(675, 300);
      this.Name = "TableEditDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "ACE Table Editor";
      this.Load += new System.EventHandler(this.TableEditDialog_Load);
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.DataGrid)).EndInit();
      this.contextTableMenu.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

      #region Methods

    private void TableEditDialog_Load (object sender, EventArgs e) {
      // A value of -1 means nothing was saved. OkButton_Click stores the last size and position
      // into these fields.
      if (this.fieldConfiguration.Height != -1)
            {
                this.Height = this.fieldConfiguration.Height;
            }
            if (this.fieldConfiguration.Width != -1)
            {
                this.Width = this.fieldConfiguration.Width;
            }
            if (this.fieldConfiguration.Top != -1)
            {
                this.Top = this.fieldConfiguration.Top;
            }
            if (this.fieldConfiguration.Left != -1)
            {
                this.Left = this.fieldConfiguration.Left;
            }
            // The screen is taken after the saved position is applied, so it is the screen holding
            // the restored window.
            Screen screen = Screen.FromControl(this);
            if (this.resetLocation)
            {
                this.Top = 15;
                this.Left = 15;
            }
            // Example: a saved width of 2000 on a screen 1920 pixels wide becomes 1890.
            if (this.Width > screen.Bounds.Width)
            {
                this.Width = screen.Bounds.Width - 30;
            }
            if (this.Height > screen.Bounds.Height)
            {
                this.Height = screen.Bounds.Height - 30;
            }
            if (this.Top < screen.Bounds.Top)
            {
                this.Top = 15;
            }
            // A window whose vertical midpoint lies below the screen bottom is moved up to end 30
            // pixels above it. Example: with bottom 1080, height 400 and top 900, 900 + 200 >
            // 1080, so top becomes 650.
            if ((this.Top + (this.Height / 2)) > screen.Bounds.Bottom)
            {
                this.Top = (screen.Bounds.Bottom - this.Height) - 30;
            }
            // The left and right checks likewise test the window's horizontal midpoint, leaving a
            // 15-pixel margin.
            if ((this.Left + (this.Width / 2)) < screen.Bounds.Left)
            {
                this.Left = 15;
            }
            if ((this.Left + (this.Width / 2)) > screen.Bounds.Right)
            {
                this.Left = (screen.Bounds.Right - this.Width) - 15;
            }
            // Data is filled only if columns were built. AddGridColumns returns false for a
            // missing template table or a failed dynamic list, and in the second case it has
            // already closed the dialog.
            if (AddGridColumns())
            {
                AddGridData();
            }
            // View-only mode leaves only Cancel visible and shows the dialog in the taskbar.
            if (this.nonEditable)
            {
                this.DeleteButton.Enabled = false;
                this.DeleteButton.Visible = false;
                this.InsertButton.Enabled = false;
                this.InsertButton.Visible = false;
                this.AppendButton.Enabled = false;
                this.AppendButton.Visible = false;
                this.ExportButton.Enabled = false;
                this.ExportButton.Visible = false;
                this.buttonImport.Enabled = false;
                this.buttonImport.Visible = false;
                this.OkButton.Enabled = false;
                this.OkButton.Visible = false;
                this.ShowInTaskbar = true;
            }
            SetTableFormTitle();
            // Subscribed only after AddGridData, so filling the grid neither colors cells nor sets
            // configAltered; only later changes do.
            this.DataGrid.CellValueChanged += new DataGridViewCellEventHandler(this.DataGrid_CellValueChanged);
            this.RefreshContextMenu();
      // With an empty table, the Append button gets focus so a first row can be added at once.
      if (this.DataGrid.Rows.Count == 0)
      {
        this.AppendButton.Focus();
      }
    }

    private void RefreshContextMenu () {
      this.copyTableMenuItem.Enabled = this.DataGrid.Rows.Count > 0;
      // Paste needs clipboard data stored under this table's own format name, so only data copied
      // from a table with the same template field name can be pasted.
      bool tableOnClipboard = (Clipboard.ContainsData(ClipboardDataType()));
      this.pasteAppendMenuItem.Enabled = tableOnClipboard;
      this.pasteReplaceMenuItem.Enabled = tableOnClipboard;
    }

    private void DataGrid_CellEnter (object sender, DataGridViewCellEventArgs e) {
      // The label is 1-based: row index 0 of 5 rows shows "Row: 1 of 5".
      selection = e.RowIndex;
      LabelSelection.Text = String.Format ("Row: {0} of {1}", selection + 1, DataGrid.Rows.Count);
    }

    /// <summary>
    /// Validate new cell values.
    /// If new value is invalid, show a warning message (and possibly reject the input).
    /// </summary>
    private void DataGrid_CellValidating (object sender, DataGridViewCellValidatingEventArgs e) {
      // ignore the combo box (close up or down)
      if (DataGrid.CurrentCell is DataGridViewComboBoxCell) {
        return;
      }

      // The grid column index is also the template column index, because AddGridColumns adds one
      // grid column per template definition, in order.
      string newValue = e.FormattedValue.ToString();
      int    column   = e.ColumnIndex;

      if (fieldTemplate.HasTable && fieldTemplate.TableDefinition != null && fieldTemplate.TableDefinition.Count > column) 
      {
        AceFieldDefinition columnField = fieldTemplate.TableDefinition [column];
        string columnHelp;
        string columnMsg;
        if (!columnField.ValidateNewValue (newValue, out columnMsg, out columnHelp)) 
        {

          // A hard error cancels the edit and keeps the cell in edit mode until a valid value is
          // entered.
          if (columnField.HasHardError) 
          {
            e.Cancel = true;
            MessageBox.Show (columnMsg, "ACE Table Error");
            return;
          } 
          else if (columnField.HasSoftError && !AllowMinorErrors) 
          {
            // A soft error asks the user unless AllowMinorErrors is set. OK keeps the value and
            // Cancel returns to editing; with AllowMinorErrors the value is accepted without a
            // prompt.
            StringBuilder sb = new StringBuilder ();
            sb.AppendLine (columnMsg);
            sb.AppendLine ();
            sb.AppendLine ("Press OK to accept this value.");
            sb.AppendLine ("Press Cancel to edit the value.");
            DialogResult result = MessageBox.Show (sb.ToString (), "ACE Table Error",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Error);

            if (result == DialogResult.Cancel) {
              e.Cancel = true;
            }
          }
        } 
      }

    }

    /// <summary>
    /// Fills a new row either from the template defaults when there is no source row, or by copying
    /// every cell of the given row. Insert and Append use the copy to duplicate the selected row.
    /// </summary>
    private void SetRowDefaultValues(DataGridViewRow newRow, DataGridViewRow currentRow)
    {
      if (currentRow == null) {
        if (fieldTemplate.HasTable && fieldTemplate.TableDefinition != null && fieldTemplate.TableDefinition.Count > 0) {
          int index = 0;
          foreach (AceFieldDefinition column in fieldTemplate.TableDefinition) {
            DataGridViewCell cell = newRow.Cells[index++];
            // For an option column whose default is not an option key, the first key becomes the
            // default. It is written back onto the template definition, so later rows reuse it.
            if (column.HasOptions) {
              if (column.Options == null || (!column.Options.ContainsKey(column.DefaultValue)))
              {
                foreach (string key in column.Options.Keys) {
                  column.DefaultValue = key;
                  break;
                }
              }
            }
            cell.Value = column.DefaultValue;

          }
        }

      } else {
        // Copying by index relies on both rows belonging to this grid and so having the same cell
        // count.
        for (int colIndex = 0; colIndex < currentRow.Cells.Count; colIndex++) {
          newRow.Cells[colIndex].Value = currentRow.Cells[colIndex].Value;
        }
      }
    }

    /// <summary>
    /// Deletes the row of the last entered cell. The selection is reset only when the table becomes
    /// empty; otherwise the next CellEnter updates it.
    /// </summary>
    private void DeleteButton_Click (object sender, EventArgs e) {
      if (selection != -1 && DataGrid.Rows.Count > 0) {
        DataGrid.Rows.RemoveAt (selection);
        configAltered = true;
      }
      if (DataGrid.Rows.Count == 0) {
        LabelSelection.Text = String.Empty;
        selection = -1;
      }
      RefreshContextMenu();
    }

    private void InsertButton_Click (object sender, EventArgs e) {
      if (selection != -1 && DataGrid.Rows.Count > 0) {
        int newIndex = selection; // insert BEFORE the selected entry
        // After inserting at newIndex, the previously selected row sits at newIndex + 1, and its
        // values are copied into the new row.
        DataGrid.Rows.Insert (newIndex, 1);
        DataGridViewRow newRow = DataGrid.Rows [newIndex];
        DataGridViewRow oldRow = DataGrid.Rows [newIndex + 1];
        this.SetRowDefaultValues(newRow, oldRow);

        DataGrid.Focus();
        DataGrid.CurrentRow.Selected = false;
        DataGrid.Rows [newIndex].Selected = true;
        // Moving CurrentCell to the new row's first cell raises CellEnter, which updates the
        // selection and the label.
        DataGrid.CurrentCell = DataGrid.Rows [newIndex].Cells [0];
      }
      RefreshContextMenu();
    }

    /// <summary>
    /// Appends at the end, copying the selected row if one is selected and using template defaults
    /// otherwise.
    /// </summary>
    private void AppendButton_Click (object sender, EventArgs e) {
      DataGridViewRow oldRow = null;
      if (selection != -1 && DataGrid.Rows.Count > 0) {
        oldRow = DataGrid.Rows [selection];
      }
      int newIndex = DataGrid.Rows.Add ();
      DataGridViewRow newRow = DataGrid.Rows [newIndex];
      this.SetRowDefaultValues(newRow, oldRow);

      LabelSelection.Text = String.Format ("Row: {0} of {1}", selection + 1, DataGrid.Rows.Count);
      DataGrid.Focus();
      DataGrid.CurrentRow.Selected = false;
      DataGrid.Rows [newIndex].Selected = true;
      DataGrid.CurrentCell = DataGrid.Rows [newIndex].Cells [0];
      RefreshContextMenu();
    }

    // save the table contents
    private void OkButton_Click (object sender, EventArgs e) {
      // Nothing is written when the configuration has no columns, but the dialog still closes.
      // Window size, position and column widths are stored so the next Load and AddGridColumns
      // restore them.
      if (fieldConfiguration.HasTable && fieldConfiguration.TableColumns != null && fieldConfiguration.TableColumns.Count != 0) {
        int numRows = DataGrid.Rows.Count;
        int numColumns = DataGrid.Columns.Count;


        fieldConfiguration.Height = this.Height;
        fieldConfiguration.Width = this.Width;
        fieldConfiguration.Top = this.Top;
        fieldConfiguration.Left = this.Left;

        for (int col = 0; col < numColumns; col++) {
          AceCfgObjectField column = fieldConfiguration.TableColumns [col];
          // Values are rebuilt from scratch, so deleted rows disappear and each column ends with
          // exactly numRows entries; empty cells are saved as empty strings.
          column.Values.Clear ();
          column.colWidth = DataGrid.Columns[col].Width;
          for (int row = 0; row < numRows; row++) {
            DataGridViewCell cell = DataGrid.Rows [row].Cells [col];
            string cellValue;
            if (cell.Value == null) {
              cellValue = String.Empty;
            } else {
              cellValue = cell.Value.ToString ();
            }
            column.Values.Add (cellValue);
          }
        }
      }
      // The designer gives OkButton DialogResult.OK, so a caller using ShowDialog gets OK back.
      this.Close();
      return;
    }

    /// <summary>
    /// Example: a template field named Speeds uses the clipboard format "AceClipboard.Speeds".
    /// </summary>
    private string ClipboardDataType () {
      return String.Format ("AceClipboard.{0}", fieldTemplate.Name);
    }

    /// <returns>true if data present; false if no data in grid</returns>
    private bool AddGridData () {
      bool gridDataPresent = false;
      // Each configuration column fills the grid column at the same index, and rows are added
      // until the longest column fits. Example: columns with 3 and 2 values give 3 rows, and the
      // shorter column's third cell stays empty.
      if (fieldConfiguration.HasTable && fieldConfiguration.TableColumns != null && fieldConfiguration.TableColumns.Count > 0) {

        int columnIndex = 0;
        foreach (AceCfgObjectField column in fieldConfiguration.TableColumns) {
          while (column.Values.Count > DataGrid.Rows.Count) {
            DataGrid.Rows.Add ();
          }
          int rowIndex = 0;
          foreach (string value in column.Values) {
            DataGridViewCell cell = DataGrid.Rows [rowIndex].Cells [ columnIndex ];
            // check tho see if combo box column with drop-down list matches the definition
            bool hasDrawdownDataError = false;
            string firstKeyValue = "0";
            // Combo cells are recognised by their edit type. The stored value must be an option
            // key, because combo items use Value, the key, as the cell value.
            if (cell.EditType == typeof (DataGridViewComboBoxEditingControl)) {
              Dictionary<string, string> opts = fieldTemplate.TableDefinition[columnIndex].Options;
              // An unknown value is replaced by the first option key, or by "0" when there are no
              // options. The user is told the 1-based column and row, and the cell is colored as
              // modified.
              if (!opts.ContainsKey (value)) {
                hasDrawdownDataError = true;
                foreach (string key in opts.Keys) {
                  firstKeyValue = key;
                  break;
                }

                MessageBox.Show (
                  String.Format ("The value {0} for column {1}, row {2} does not fit the template.  Defaulting to {3}",
                    value, columnIndex + 1, rowIndex + 1, firstKeyValue), "Data error");
              }

            }

            if (!hasDrawdownDataError) {
              cell.Value = value;
            } else {
              cell.Value = firstKeyValue;
              cell.Style.BackColor = this.fieldModifiedColor;
            }
            rowIndex++;
            gridDataPresent = true;
          }
          columnIndex++;
        }
      }
      return gridDataPresent;
    }

    /// <summary>
    /// replace == false means append
    /// </summary>
    private void PasteTableData (bool replace) {
      // Copies a string[,] from the clipboard into the grid, replacing or appending rows. Any
      // exception, including failed clipboard access, ends the paste without a message.
      try {
        string [,] pasteData = Clipboard.GetDataObject ().GetData (ClipboardDataType ()) as string [,];
        if (pasteData != null) {
          int rows = pasteData.GetLength (0);
          int cols = pasteData.GetLength (1);
          // Only the column count is compared. Rows of the array are indexed [row, column], as
          // copyTableMenuItem_Click writes them.
          if (this.DataGrid.ColumnCount != cols) {
            MessageBox.Show ("The number of columns between this table and the data being pasted does not match.", "Data error");
          } else {
            if (replace) {
              DataGrid.Rows.Clear();
            }
            for (int i = 0; i < rows; i++) {
              int rIndex = this.DataGrid.Rows.Add();
              for (int j = 0; j < cols; j++) {
                this.DataGrid.Rows [rIndex].Cells [j].Value = pasteData [i, j];
              }
            }
            this.LabelSelection.Text = String.Format ("Row: {0} of {1}", selection + 1, this.DataGrid.Rows.Count);
            DataGrid.Focus();
          }
        }
      } catch (Exception) { }
    }

    /// <summary>
    /// Builds one grid column per template column, in order. A column becomes a combo box filled
    /// from configuration nodes when OptionsNodeRef is set, a combo box from the static Options
    /// otherwise, or a plain text column. It returns false when there is no table definition or a
    /// dynamic list can't be built; in the second case the dialog is closed with Cancel.
    /// </summary>
    private bool AddGridColumns () {
      if (!fieldTemplate.HasTable || fieldTemplate.TableDefinition == null || fieldTemplate.TableDefinition.Count == 0) {
        return false;
      }
      int columnIndex = 0;
      foreach (AceFieldDefinition column in fieldTemplate.TableDefinition) {
        if (column.HasOptions && column.OptionsNodeRef != null && column.OptionsNodeRef.Length > 0) {
                    DataGridViewComboBoxColumn dgvComboBoxColumn = new DataGridViewComboBoxColumn();
                    dgvComboBoxColumn.FlatStyle = FlatStyle.Flat;
                    dgvComboBoxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                    dgvComboBoxColumn.ToolTipText = FormatToolTipText(column.HelpText);
                    dgvComboBoxColumn.Name = column.Name;

                    int maxItemWidth = 0;
                    Font style = this.DataGrid.DefaultCellStyle.Font;
        
          #region get dynamic option here

          // The part before the slash names the node looked up with FindDownFile; the part after
          // it names the download-file name that the node's children must have.
          if (column.OptionsNodeRef.Contains("/"))
          {
            string[] parts = column.OptionsNodeRef.Split(new char[] { '/' });
            if (parts.Length < 2)
            {
              MessageBox.Show(string.Format("The column {0} is a dynamic list specified by a tree path but the path is incomplete. "
                      + " Please correct the configuration. [@1]", column.Name)
                      , "Dynamic List error");
              this.DialogResult = DialogResult.Cancel;
              this.Close();
              return false;
            }
            AceCfgNode listNode = this.configuration.FindDownFile(parts[0]);
            // Options is replaced on the template definition itself and maps each child's Instance
            // text to its Name. Two children with the same Instance text make Dictionary.Add
            // throw.
            column.Options = new Dictionary<string, string>();

            if ((listNode == null) || (listNode.Children == null) || listNode.Children.Count == 0)
            {
              MessageBox.Show(string.Format("The column {0} is a dynamic list but there are no entries for the list. "
                      + " Please correct the configuration. [@2]", column.Name)
                      , "Dynamic List error");
              this.DialogResult = DialogResult.Cancel;
              this.Close();
              return false;
            }

            int gotone = 0;
            
            foreach (AceCfgNode child in listNode.Children)
            {
              string fn = child.DownloadFilename;

              // trim off numeric suffix, ex. .0 (if applicable)
              while (fn.Length > 1 && (fn[fn.Length - 1] >= '0' && fn[fn.Length - 1] <= '9'))
              {
                fn = fn.Substring(0, fn.Length - 1);
              }
              // trim off # suffix, (if applicable)
              while (parts[1].Length > 1 && parts[1][parts[1].Length - 1] == '#' )
              {
                parts[1] = parts[1].Substring(0, parts[1].Length - 1);
              }

              // Example: parts[1] "Item#" and a child whose DownloadFilename is "item12" reduce to
              // "Item" and "item", which match when case is ignored.
              if (parts[1].Equals(fn, StringComparison.CurrentCultureIgnoreCase))
              {
                gotone++;
                maxItemWidth = Math.Max(maxItemWidth, TextRenderer.MeasureText(child.Name, style).Width);
                // Combo items show the child Name and store its Instance text, the same key that
                // Options uses.
                dgvComboBoxColumn.Items.Add(new KeyValuePair<string, string>(child.Name, child.Instance.ToString() ));
                column.Options.Add(child.Instance.ToString(), child.Name);
              }
            }

            // Zero matching children is handled like an empty list and cancels the dialog.
            if (gotone == 0)
            {
              MessageBox.Show(string.Format("The column {0} is a dynamic list but there are no entries for the list. "
                      + " Please correct the configuration. [@3]", column.Name)
                      , "Dynamic List error");
              this.DialogResult = DialogResult.Cancel;
              this.Close();
              return false;
            }
          }
          else
          {
            // Without a slash, every child of the named node becomes an option.
            AceCfgNode listNode = this.configuration.FindDownFile(column.OptionsNodeRef);
            column.Options = new Dictionary<string, string>();

            if ((listNode == null) || (listNode.Children == null) || listNode.Children.Count == 0)
            {
              MessageBox.Show(string.Format("The column {0} is a dynamic list but there are no entries for the list. "
                      + " Please correct the configuration. [@4]", column.Name)
                      , "Dynamic List error");
              this.DialogResult = DialogResult.Cancel;
              this.Close();
              return false;
            }

            foreach (AceCfgNode child in listNode.Children)
            {
              maxItemWidth = Math.Max(maxItemWidth, TextRenderer.MeasureText(child.Name, style).Width);
              dgvComboBoxColumn.Items.Add(new KeyValuePair<string, string>(child.Name, child.Instance.ToString()));
              column.Options.Add(child.Instance.ToString(), child.Name);
            }
          }

          #endregion
          // The drop-down is widened to fit the widest measured item plus a vertical scroll bar.
          dgvComboBoxColumn.DropDownWidth = maxItemWidth + SystemInformation.VerticalScrollBarWidth;
                    dgvComboBoxColumn.DisplayMember = "Key";
                    dgvComboBoxColumn.ValueMember = "Value";

                    columnIndex = DataGrid.Columns.Add (dgvComboBoxColumn);
                } else if (column.HasOptions && column.Options.Count > 0) {
                    DataGridViewComboBoxColumn dgvComboBoxColumn = new DataGridViewComboBoxColumn ();
                    dgvComboBoxColumn.FlatStyle = FlatStyle.Flat;
                    dgvComboBoxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                    dgvComboBoxColumn.ToolTipText = FormatToolTipText (column.HelpText);
                    dgvComboBoxColumn.Name = column.Name;

                    int maxItemWidth = 0;
                    Font style = this.DataGrid.DefaultCellStyle.Font;
                    foreach (KeyValuePair<string, string> keyValue in column.Options) {
                        maxItemWidth = Math.Max (maxItemWidth, TextRenderer.MeasureText (keyValue.Value, style).Width);
                        // Static Options map key to display text, so items are built as (display
                        // text, key), which stores the key in the cell.
                        dgvComboBoxColumn.Items.Add (new KeyValuePair<string, string> (keyValue.Value, keyValue.Key));
                    }
                    dgvComboBoxColumn.DropDownWidth = maxItemWidth + SystemInformation.VerticalScrollBarWidth;
                    dgvComboBoxColumn.DisplayMember = "Key";
                    dgvComboBoxColumn.ValueMember = "Value";

                    columnIndex = DataGrid.Columns.Add (dgvComboBoxColumn);
                } else {
                    DataGridViewTextBoxColumn dgvTextBoxColumn = new DataGridViewTextBoxColumn ();
                    dgvTextBoxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                    dgvTextBoxColumn.ToolTipText = FormatToolTipText (column.HelpText);
                    dgvTextBoxColumn.Name = column.Name;
                    columnIndex = DataGrid.Columns.Add (dgvTextBoxColumn);
                }

                // set the column header color
                Color color = Color.FromName (column.Color);
                // Color.FromName gives a color whose ARGB value is 0 for an unknown name, so
                // unrecognised names fall back to ControlText.
                if (color.ToArgb () == 0) {
                    color = SystemColors.ControlText; // fallback, use ordinary color
                }
                DataGrid.Columns [columnIndex].HeaderCell.Style.ForeColor = color;
            }

            // Setting column widths after because previous code does not seem to handle column width well
            int numCols = this.DataGrid.Columns.Count;
            // Saved widths are looked up by grid index among the configuration columns; a width of
            // -1 keeps the default.
            for (int i = 0; i < numCols; i++)
            {
                AceCfgObjectField column = fieldConfiguration.TableColumns[i];
                if (column.colWidth > -1)
                {
                    DataGrid.Columns[i].Width = column.colWidth;
                }
            }

            return true;
    }

    private void copyTableMenuItem_Click(object sender, EventArgs e)
        {
            // Copies all cells as a rows-by-columns string array under this table's clipboard
            // format, and only when the configuration has columns. Convert.ToString turns empty
            // cells into empty strings.
            if (fieldConfiguration.HasTable && fieldConfiguration.TableColumns != null && fieldConfiguration.TableColumns.Count != 0)
            {
                int numRows = DataGrid.Rows.Count;
                int numColumns = DataGrid.Columns.Count;

                string[,] rowData = new string[numRows, numColumns];
                for (int col = 0; col < numColumns; col++)
                {
                    for (int row = 0; row < numRows; row++)
                    {
                        rowData[row, col] = Convert.ToString(DataGrid.Rows[row].Cells[col].Value);
                    }
                }

                Clipboard.SetDataObject(new DataObject(ClipboardDataType(), rowData));
                // Refreshed so the paste items are enabled right away.
                RefreshContextMenu();
            }
        }

        private void pasteReplaceMenuItem_Click(object sender, EventArgs e)
        {
            PasteTableData(true);
            // Refreshing after the paste also enables Copy once rows exist.
            RefreshContextMenu();
        }

        private void pasteAppendMenuItem_Click(object sender, EventArgs e)
        {
            PasteTableData(false);
            RefreshContextMenu();
        }

    /// <summary>
    /// These are static, so the folder of the last chosen file is shared by all instances for the
    /// life of the process.
    /// </summary>
    private static string csvImportDir = null;
    private static string csvExportDir = null;


    /// <summary>
    /// Writes the column names and then every row as CSV. A field is quoted when it contains a
    /// comma or a double quote, and quotes inside it are doubled. Example: the value 5,"x is
    /// written as "5,""x""".
    /// </summary>
    private void ExportButton_Click(object sender, EventArgs e)
    {
        if (this.DataGrid.Rows.Count == 0)
      {
        return;
      }

      using (SaveFileDialog saveFileDialog = new SaveFileDialog()) {
        saveFileDialog.Filter = "Comma Separated Value Files (*.csv)|*.csv|All Files (*.*)|*.*";

        // Starts in the folder of the last export in this process, otherwise in the user's
        // documents folder.
        if (csvExportDir != null) {
          saveFileDialog.InitialDirectory = csvExportDir;
        } else {
          saveFileDialog.InitialDirectory = Environment.GetFolderPath (Environment.SpecialFolder.Personal);
        }

        saveFileDialog.RestoreDirectory = true;
        saveFileDialog.DefaultExt = "csv";
        saveFileDialog.CheckFileExists = false;

        if (saveFileDialog.ShowDialog () == DialogResult.OK) {
          // The folder is recorded before writing, so it is remembered even if the write then
          // fails.
          csvExportDir = Path.GetDirectoryName(Path.GetFullPath(saveFileDialog.FileName));

          StringBuilder csvOutput = new StringBuilder();

          // Header row
          List<string> cellValues = new List<string>();
          foreach (DataGridViewColumn dataGridViewColumn in this.DataGrid.Columns ) {
                    if(dataGridViewColumn.Name.Contains(",") || dataGridViewColumn.Name.Contains("\"")) {
                        cellValues.Add("\"" + dataGridViewColumn.Name.Replace("\"", "\"\"") + "\"");
                    } else {
            cellValues.Add(dataGridViewColumn.Name);
          }
          }
          string csvOutputLine = String.Join(",", cellValues);
          csvOutput.AppendLine(csvOutputLine);

          // Data rows
          foreach ( DataGridViewRow dataGridViewRow in this.DataGrid.Rows ) {
            cellValues.Clear();
            foreach ( DataGridViewCell dataGridViewCell in dataGridViewRow.Cells ) {
                        string cellText = Convert.ToString(dataGridViewCell.Value);
                        if(cellText.Contains(",") || cellText.Contains("\"")) {
                            cellValues.Add("\"" + cellText.Replace("\"", "\"\"") + "\"");
                        } else {
              cellValues.Add(cellText);
            }
            }

            csvOutputLine = String.Join(",", cellValues);
            csvOutput.AppendLine(csvOutputLine);
          }

          try {
            // The whole file is built in memory and written in one call; a failure only shows a
            // message.
            File.WriteAllText(saveFileDialog.FileName, csvOutput.ToString());
          } catch (Exception ex) {
            MessageBox.Show( $"Cannot save file: {ex.Message}", "File error");
          }
        }
      }

    }

    /// <summary>
    /// Reads a CSV file whose first non-empty record must name the table's columns in order,
    /// ignoring case, and replaces all rows with the records that follow. TextFieldParser handles
    /// quoted fields; each record is kept as tab-joined text and split again below.
    /// </summary>
    private void ImportButton_Click (object sender, EventArgs e) {
      using (OpenFileDialog openFileDialog = new OpenFileDialog ()) {
        openFileDialog.Filter = "Comma Separated Value Files (*.csv)|*.csv|All Files (*.*)|*.*";

        if (csvImportDir != null) {
          openFileDialog.InitialDirectory = csvImportDir;
        } else {
          openFileDialog.InitialDirectory = Environment.GetFolderPath (Environment.SpecialFolder.Personal);
        }

        openFileDialog.RestoreDirectory = true;
        openFileDialog.DefaultExt = "csv";

        if (openFileDialog.ShowDialog () == DialogResult.OK) {
          csvImportDir = Path.GetDirectoryName(Path.GetFullPath(openFileDialog.FileName));

          var lines = new List<string> ();

          try {
            using (TextFieldParser parser = new TextFieldParser(openFileDialog.FileName)) {
            parser.TrimWhiteSpace = false;
            parser.TextFieldType = FieldType.Delimited;
            parser.Delimiters = new String[] { "," };


            while (!parser.EndOfData) {
              //Processing row
              string[] fields = parser.ReadFields ();
              lines.Add (String.Join("\t", fields));
            }
            }
          } catch (Exception ex) {
            MessageBox.Show ( $"Could not read file: {ex.Message}", "File error");
            return;
          }

          string [] lines_array = lines.ToArray ();

          int rowNumber = 1;
          foreach (string line in lines_array) {
            if (line.Length > 0) {
              string [] fields = line.Split ('\t');

              if (rowNumber == 1) {
                for (int j = 0; j < this.DataGrid.Columns.Count; j++) {
                  string expectedHeader = this.DataGrid.Columns [j].Name;

                  // The field count is checked inside the column loop, before the first name
                  // comparison, so a count mismatch is reported before any name mismatch.
                  if (fields.Length != this.DataGrid.Columns.Count) {
                    MessageBox.Show ("Number of columns of import file do not match columns of table.", "Import error");
                    return;
                  }

                  if (!String.Equals(fields[j], expectedHeader, StringComparison.OrdinalIgnoreCase)) {
                    MessageBox.Show ("Column names of import file do not match columns of table.", "Import error");
                    return;
                  }
                }

                // The table rows are replaced only once the header matches and every data line
                // has a field for each column.
                if (Array.Exists (lines_array, l => l.Length > 0 && l.Split ('\t').Length < this.DataGrid.Columns.Count)) {
                  MessageBox.Show ("A line of the import file has fewer fields than the table has columns.", "Import error");
                  return;
                }
                this.DataGrid.Rows.Clear ();

                rowNumber++;
                continue;
              } else if (rowNumber > 1) {
                this.DataGrid.Rows.Add ();
                int c = 0;
                int r = rowNumber - 2;
                // Fields are taken by index c for each configuration column. Option columns are
                // checked and defaulted the same way as in AddGridData.
                foreach (AceCfgObjectField column in fieldConfiguration.TableColumns) {
                  string cellValue = fields [c];
                  DataGridViewCell cell = this.DataGrid.Rows [r].Cells [c];

                  // check tho see if combo box column with drop-down list matches the definition
                  bool hasDrawdownDataError = false;
                  string firstKeyValue = "0";

                  if (cell.EditType == typeof (DataGridViewComboBoxEditingControl)) {
                    Dictionary<string, string> opts = fieldTemplate.TableDefinition[c].Options;
                    if (!opts.ContainsKey (cellValue)) {
                      hasDrawdownDataError = true;
                      foreach (string key in opts.Keys) {
                        firstKeyValue = key;
                        break;
                      }

                      MessageBox.Show (
                        String.Format ("The value {0} for column {1}, row {2} does not fit the template.  Defaulting to {3}",
                          cellValue, c + 1, r + 1, firstKeyValue), "Data error");
                    }

                  }

                  if (!hasDrawdownDataError) {
                    cell.Value = cellValue;
                  } else {
                    cell.Value = firstKeyValue;
                    cell.Style.BackColor = this.fieldModifiedColor;
                  }
                  c++;
                }
                rowNumber++;
                continue;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns null, or text of at most 50 characters, unchanged. Longer text gets carriage returns
    /// at chosen spaces so the tooltip wraps.
    /// </summary>
    private string FormatToolTipText(string text)
        {
            string newText = text;
            // if the tool tip text is too long, we have to wrap it around or some of it will be truncated out of view
            if (text != null && text.Length > 50)
            {
                int nLines = 0;
                newText = "";
                int oldIndex = 0;
                // The loop runs while more than nLines * 50 characters remain past the first 50.
                // Example: for 120 characters it runs twice, breaking at the first space from
                // index 45 and then from index 95; a round that finds no space adds no break.
                for (; (text.Length - 50 > nLines * 50); nLines++)
                {
                    // break at the first space from position 45 of the current 50-character segment on,
                    // and never before the last break
                    for (int i = Math.Max(45 + (nLines * 50), oldIndex); i < text.Length; i++)
                    {
                        if (text[i] == ' ')
                        {
                            newText = newText + text.Substring(oldIndex, i - oldIndex) + "\r";
                            oldIndex = i + 1;
                            break;
                        }
                    }

                }
                newText += text.Substring(oldIndex);
            }
            return newText;
        }

    /// <summary>
    /// Draws the 1-based row number, centered in the row header, after each row is painted.
    /// </summary>
    private void DataGrid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
    {
          DataGridView grid = sender as DataGridView;
              string rowNumber = (e.RowIndex+1).ToString();
          using (StringFormat centerFormat = new StringFormat()
          {
              Alignment = StringAlignment.Center,
              LineAlignment = StringAlignment.Center
          }) {
              Rectangle headerBounds = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth, e.RowBounds.Height);
          e.Graphics.DrawString(rowNumber, this.Font, SystemBrushes.ControlText, headerBounds, centerFormat);
          }
    }

    /// <summary>
    /// Closes without saving. View-only mode disposes at once; otherwise an edited table needs Yes
    /// before disposing, and No leaves the dialog open with its edits intact.
    /// </summary>
    private void CancelButton_Click (object sender, EventArgs e) {
      if (this.nonEditable)
      {
        this.Dispose();
        return;
      }

      // Either flag counts as a change. columnsAltered keeps the prompt for column changes even
      // when nothing in the grid changed.
      if (this.configAltered || this.columnsAltered)
      {
        StringBuilder dialogText = new StringBuilder();
        dialogText.AppendLine("Table values have been modified.");
        dialogText.AppendLine();
        dialogText.AppendLine("Press Yes to close table (changes will be lost).");
        dialogText.AppendLine("Press No to continue editing the table.");
        DialogResult result = MessageBox.Show(dialogText.ToString(), "Close table without saving?",
            MessageBoxButtons.YesNo, MessageBoxIcon.Error);

        if (result == DialogResult.Yes)
        {
          // Clearing configAltered marks the grid edits as discarded, while columnsAltered keeps
          // its value.
          this.configAltered = false;
          this.Dispose();
        }
        else
        {
          return;
        }
      }
      else
      {
        this.Dispose();
      }
    }

    private void DataGrid_KeyEvent (object sender, KeyEventArgs e) {
      if (e.KeyCode == Keys.Escape) {
        // Escape in the grid takes the same path as the Cancel button, confirmation prompt
        // included.
        CancelButton_Click (sender, e);
      }
    }

    private void DataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {

      // Every changed cell gets the modified color. The title is rebuilt only on the first change,
      // which is when the asterisk is added.
      DataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = this.fieldModifiedColor;
      if (!this.configAltered)
      {
        this.configAltered = true;
        SetTableFormTitle();
      }

    }


    #endregion

    #region Attributes


    /// <summary>
    /// Set when a new alias pair is added to the template's mismatchedProperties, so the template
    /// has changed.
    /// </summary>
    public bool templateAltered = false;
    /// <summary>
    /// Set by any grid edit, row deletion, or column repair in the constructor. It is cleared only
    /// when the user confirms discarding changes on Cancel.
    /// </summary>
    public bool configAltered = false;
    /// <summary>
    /// Set when the constructor adds or removes a configuration column.
    /// </summary>
    public bool columnsAltered = false;
    #endregion
    #region Designer Member Variables
    private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button AppendButton;
        private System.Windows.Forms.Button InsertButton;
        private System.Windows.Forms.Button DeleteButton;
        private System.Windows.Forms.Label LabelSelection;
        private System.Windows.Forms.DataGridView DataGrid;
        private System.Windows.Forms.ContextMenuStrip contextTableMenu;
        private System.Windows.Forms.ToolStripMenuItem copyTableMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteReplaceMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteAppendMenuItem;
        private System.Windows.Forms.Button ExportButton;
        private System.Windows.Forms.Button buttonImport;
        #endregion
  }
}
