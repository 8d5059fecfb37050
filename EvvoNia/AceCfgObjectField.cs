/*
 * Holds one configuration field, either a single value or a table, and moves it between three
 * forms: XML read by the XmlNode constructor, XML written by SaveToXml, and packed binary written
 * by Compile. Tables are stored by column. Each entry in TableColumns is itself a field whose
 * Values list holds that column's cells, so row r is the r-th entry of every column's Values.
 * SetDataType, which the constructors call, maps a type name to AceFieldTypes and sets up HasTable
 * and TableColumns. The binary writers then size and encode each value by type through
 * GetFieldSize and CompileField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Net;
using System.IO;

namespace EvvoNia {
    /// <summary>
    /// represents a single data element in a configuration Node
    /// </summary>
    public class AceCfgObjectField {
        /// <summary>
        /// Max length (in bytes) of a string in EncodePro
        /// </summary>
        public int StringWidth { get; set; }
        /// <summary>
        /// Name of the field
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Data type that this field holds
        /// </summary>
        public AceFieldTypes DataType { get; set; }
        /// <summary>
        /// Help text describing this field
        /// </summary>
        public string HelpText { get; set; }
        
        /// <summary>
        /// Field value
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Indicates if this field is a table
        /// </summary>
        public bool HasTable { get; set; }
        /// <summary>
        /// Columns in the table (if this field is a table)
        /// </summary>
        public List<AceCfgObjectField> TableColumns { get; set; }
        /// <summary>
        /// Data for each cell in the table (if this field is a table)
        /// </summary>
        public List<string> Values { get; set; }


        /// <summary>
        /// Layout values taken from the Top, Left, Height and Width child elements. -1 means unset,
        /// and SaveToXml writes an element only for values that are not -1.
        /// </summary>
        public int Top { get; set; }
        public int Left { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        /// <summary>
        /// Column width from the ColWidth attribute of a table heading. -1 means unset, and the
        /// attribute is then left out of the THEAD on save.
        /// </summary>
        public int colWidth { get; set; }

        
        /// <summary>
        /// Default constructor initalizes full width for string types
        /// </summary>
        private AceCfgObjectField() {
            // Every reference member starts non-null except TableColumns, which stays null until a
            // table type or a TABLE element needs it. The -1 on the numeric members is the "not
            // set" marker that SaveToXml checks.
            Name = string.Empty;
            DataType = AceFieldTypes.UINT16;
            StringWidth = -1; // default width for string type
            HelpText = string.Empty;
            Value = string.Empty;
            Values = new List<string>();
            HasTable = false;
            TableColumns = null;
            Top = -1;
            Left = -1;
            Height = -1;
            Width = -1;
            colWidth = -1;
        }

        /// <summary>
        /// SetDataType runs before the name is assigned and throws on an unknown type name such as
        /// "FLOAT". A table type given here also gets an empty column list.
        /// </summary>
        public AceCfgObjectField(string fieldName, string dataTypeName, int stringWidth, int columnWidth = -1) : this() {
            SetDataType(dataTypeName);
            Name = fieldName;
            StringWidth = stringWidth;
            colWidth = columnWidth;
        }

        /// <summary>
        /// creates a new instance from a xml node
        /// </summary>
        /// <param name="node"></param>
        public AceCfgObjectField(XmlNode node) : this() {
            // parse attributes
            if (node.Attributes.Count > 0) {
                // The Width attribute becomes StringWidth, the byte width used when compiling
                // strings. The Width child element below sets the layout Width instead. Unknown
                // attributes are ignored, and a missing Type keeps the UINT16 default.
                foreach (XmlAttribute attribute in node.Attributes) {
                    switch (attribute.Name) {
                        case "Name":
                            Name = attribute.Value;
                            break;
                        case "Width":
                            int width = -1;
                            // TryParse sets width to 0 when the text is not a number, so
                            // Width="abc" gives StringWidth 0, not -1.
                            int.TryParse(attribute.Value, out width);
                            StringWidth = width;
                            break;
                        case "Type":
                            // An unrecognised type name throws here and aborts building the whole
                            // field.
                            SetDataType(attribute.Value);
                            break;
                    }
                }
            }
            // parse elements
            if (node.HasChildNodes) {
                // Only element children are read; text and comment nodes are skipped. The layout
                // values use int.Parse, so non-numeric text throws FormatException, unlike the
                // TryParse used for attributes.
                foreach (XmlNode childNode in node.ChildNodes) {
                    if (childNode.NodeType == XmlNodeType.Element) {
                        switch (childNode.Name) {
                            case "Value":
                                Value = childNode.InnerText;
                                break;
                            case "HelpText":
                                HelpText = childNode.InnerText;
                                break;
                            case "Top":
                                Top = int.Parse(childNode.InnerText);
                                break;
                            case "Left":
                                Left = int.Parse(childNode.InnerText);
                                break;
                            case "Height":
                                Height = int.Parse(childNode.InnerText);
                                break;
                            case "Width":
                                Width = int.Parse(childNode.InnerText);
                                break;
                            case "TABLE":
                                // The column list is created here when SetDataType did not create
                                // one. HasTable is set only by SetDataType, not by this element.
                                if (TableColumns == null) {
                                    TableColumns = new List<AceCfgObjectField>();
                                }
                                ParseXmlTable(childNode);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="field"></param>
        public AceCfgObjectField(AceCfgObjectField field) {
            // Deep copy: Values and every column are rebuilt as new lists and new objects, so
            // editing the copy's cells or columns leaves the source unchanged.
            Name = field.Name;
            DataType = field.DataType;
            StringWidth = field.StringWidth;
            HelpText = field.HelpText;
            Value = field.Value;
            Values = new List<string>(field.Values);
            HasTable = field.HasTable;
            Top = field.Top;
            Left = field.Left;
            Height = field.Height;
            Width = field.Width;
            colWidth = field.colWidth;
            // Columns are copied recursively through this same constructor. A null list stays
            // null, so a non-table field copies as a non-table field.
            if (field.TableColumns != null) {
                TableColumns = new List<AceCfgObjectField>();
                foreach (AceCfgObjectField col in field.TableColumns) {
                    TableColumns.Add(new AceCfgObjectField(col));
                }
            }
            else {
                TableColumns = null;
            }
        }

        /// <summary>
        /// THEAD and TR children are handled in document order. A TR that comes before its THEAD
        /// meets an empty column list and adds nothing. Other children are ignored.
        /// </summary>
        private void ParseXmlTable(XmlNode tablesNode) {
            if (tablesNode.HasChildNodes) {
                foreach (XmlNode node in tablesNode.ChildNodes) {
                    switch (node.Name) {
                        case "THEAD":
                            ParseXmlTableColumnDefinitions(node);
                            break;
                        case "TR":
                            ParseXmlTableRowData(node);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Appends one cell to every defined column, matching cells to columns by position. A short
        /// row gets empty strings for the missing cells and extra cells are dropped, so all columns
        /// keep equal Values counts. For example, 3 columns and a TR holding only "1" add "1", "",
        /// "". A TR with no children adds nothing.
        /// </summary>
        private void ParseXmlTableRowData(XmlNode rowNode) {
            if (rowNode.HasChildNodes) {
                for (int i = 0; i < TableColumns.Count; i++) {
                    string value = string.Empty;
                    if (i < rowNode.ChildNodes.Count) {
                        value = rowNode.ChildNodes[i].InnerText;
                    }
                    TableColumns[i].Values.Add(value);
                }
            }
        }

        /// <summary>
        /// Each child of THEAD describes one column through the Name, Type, Width and ColWidth
        /// attributes and an optional HelpText child. A heading without Name or Type is skipped, so
        /// column positions, and the TR cells matched against them, follow only the valid headings.
        /// </summary>
        private void ParseXmlTableColumnDefinitions(XmlNode theadNode) {
            if (theadNode.HasChildNodes) {
                foreach (XmlNode columnNode in theadNode.ChildNodes) {
                    string name = null;
                    string type = null;
                    int width = -1;
                    int colWidth = -1;
                    string helpText = null;
                    if (columnNode.Attributes.Count > 0) {
                        foreach (XmlAttribute attribute in columnNode.Attributes) {
                            switch (attribute.Name) {
                                case "Name":
                                    name = attribute.Value;
                                    break;
                                case "Width":
                                    // A missing attribute leaves width at -1, while non-numeric
                                    // text makes TryParse set it to 0.
                                    int.TryParse(attribute.Value, out width);
                                    break;
                                case "Type":
                                    type = attribute.Value;
                                    break;
                                case "ColWidth":
                                    int.TryParse(attribute.Value, out colWidth);
                                    break;
                            }
                        }
                    }
                    if (columnNode.ChildNodes.Count > 0) {
                        foreach (XmlNode childNode in columnNode.ChildNodes) {
                            if (childNode.Name == "HelpText") {
                                helpText = childNode.InnerText;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(type)) {
                        // Width goes to StringWidth and ColWidth to colWidth. An unknown Type
                        // throws here.
                        AceCfgObjectField column = new AceCfgObjectField(name, type, width, colWidth);
                        if (!string.IsNullOrEmpty(helpText)) {
                            column.HelpText = helpText;
                        }
                        TableColumns.Add(column);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a Field element from this instance, using the attribute and element names the
        /// XmlNode constructor reads. Members still at -1, and an empty HelpText, are left out.
        /// </summary>
        public XmlElement SaveToXml(XmlDocument xml, AceCfgObjectField field) {
            XmlElement fieldElement = xml.CreateElement("Field");
            fieldElement.SetAttribute("Name", Name);

            if (StringWidth != -1) {
                fieldElement.SetAttribute("Width", StringWidth.ToString());
            }
            fieldElement.SetAttribute("Type", DataType.ToString());

            // A table field keeps its data in its columns, so it gets no Value element.
            if (!HasTable) {
                XmlElement valueElement = xml.CreateElement("Value");
                valueElement.InnerText = Value;
                fieldElement.AppendChild(valueElement);
            }

            if (!string.IsNullOrEmpty(HelpText)) {
                XmlElement helpTextElement = xml.CreateElement("HelpText");
                helpTextElement.InnerText = HelpText;
                fieldElement.AppendChild(helpTextElement);
            }

            if (Top != -1) {
                XmlElement layoutElement = xml.CreateElement("Top");
                layoutElement.InnerText = Top.ToString();
                fieldElement.AppendChild(layoutElement);
            }

            if (Left != -1) {
                XmlElement layoutElement = xml.CreateElement("Left");
                layoutElement.InnerText = Left.ToString();
                fieldElement.AppendChild(layoutElement);
            }

            if (Height != -1) {
                XmlElement layoutElement = xml.CreateElement("Height");
                layoutElement.InnerText = Height.ToString();
                fieldElement.AppendChild(layoutElement);
            }

            if (Width != -1) {
                XmlElement layoutElement = xml.CreateElement("Width");
                layoutElement.InnerText = Width.ToString();
                fieldElement.AppendChild(layoutElement);
            }


            // A table with no columns writes no TABLE element at all.
            if (HasTable && TableColumns.Count > 0) {
                XmlElement tableElement = xml.CreateElement("TABLE");

                // first write the THEAD element: this defines the the table columns
                XmlElement rowElement = xml.CreateElement("THEAD");
                foreach (AceCfgObjectField column in TableColumns) {
                    XmlElement thElement = xml.CreateElement("TH");
                    thElement.SetAttribute("Name", column.Name);
                    thElement.SetAttribute("Type", column.DataType.ToString());
                    if (column.StringWidth != -1) {
                        thElement.SetAttribute("Width", column.StringWidth.ToString());
                    }
                    if (column.colWidth != -1) {
                        thElement.SetAttribute("ColWidth", column.colWidth.ToString());
                    }
                    // help text
                    if (!string.IsNullOrEmpty(column.HelpText)) {
                        XmlElement helpTextElement = xml.CreateElement("HelpText");
                        helpTextElement.InnerText = column.HelpText;
                        thElement.AppendChild(helpTextElement);
                    }

                    rowElement.AppendChild(thElement);
                }
                tableElement.AppendChild(rowElement);

                // next write each row
                int rows = TableColumns[0].Values.Count;
                int columns = TableColumns.Count;
                // Rows are written as TR elements holding TD cells in column order, which is the
                // layout ParseXmlTableRowData reads back. The row count comes from the first
                // column, since the parser gives every column the same count. For example, columns
                // A=[1,2] and B=[x,y] give two TRs: (1,x) and (2,y).
                for (int row = 0; row < rows; row++) {
                    rowElement = xml.CreateElement("TR");
                    for (int col = 0; col < columns; col++) {
                        XmlElement colElement = xml.CreateElement("TD");
                        colElement.InnerText = TableColumns[col].Values[row];
                        rowElement.AppendChild(colElement);
                    }
                    tableElement.AppendChild(rowElement);
                }
                fieldElement.AppendChild(tableElement);
            }
            return fieldElement;
        }

        /// <summary>
        /// Appends this field's binary form to writer. A table field ignores def and writes its own
        /// header and rows. For a single value, def.MaxChars, when def is given, replaces
        /// StringWidth as the string byte width; non-string types ignore the width.
        /// </summary>
        public void Compile(BinaryWriter writer, AceFieldDefinition def) {
            if (HasTable) {
                CompileTable(writer);
                return;
            }
            else if (def != null) {
                CompileField(writer, DataType, Value, def.MaxChars);
            }
            else {
                CompileField(writer, DataType, Value, StringWidth);
            }
        }

        /// <summary>
        /// COMMENT columns are neither counted nor written, so they document the table without
        /// adding bytes.
        /// </summary>
        private void CompileTable(BinaryWriter writer) {
            int rowCount = 0;
            int colCount = TableColumns.Count;
            foreach (AceCfgObjectField col in TableColumns) {
                if (col.DataType == AceFieldTypes.COMMENT) {
                    colCount--;
                }
            }
            // If every column is COMMENT, rowCount stays 0 and only the header, if any, is
            // written.
            if (colCount > 0) {
                rowCount = TableColumns[0].Values.Count;
            }

            // TABLE writes a 4-byte int header holding the total data bytes. For example, columns
            // UINT16, STRING of width 8 and COMMENT with 3 rows give (2 + 8) * 3 = 30.
            if (DataType == AceFieldTypes.TABLE) {
                // EncodPRO expects the byte count for the table to appear 
                // just before the number of rows 
                int bytesPerRow = 0;
                for (int i = 0; i < TableColumns.Count; i++) {
                    AceCfgObjectField col = TableColumns[i];
                    if (col.DataType != AceFieldTypes.COMMENT) {
                        bytesPerRow += GetFieldSize(col.DataType, col.StringWidth);
                    }
                }
                writer.Write(bytesPerRow * rowCount);
            }
            else if (DataType == AceFieldTypes.UINT16LIST) {
                // For this table type, just write the total number of uint16's elements in this table. 
                ushort total = (ushort)(rowCount * colCount);
                // UINT16LIST writes a 2-byte element count, e.g. 4 rows of 2 data columns give 8.
                // The ushort cast keeps only the low 16 bits of larger products. RAWTABLE writes
                // no header, only the rows.
                writer.Write(total);
            }

            // write the table data to the output
            for (int row = 0; row < rowCount; row++) {
                // Cells go out row by row, each row's columns from left to right, skipping COMMENT
                // columns. Each cell uses its own column's type and StringWidth.
                for (int col = 0; col < TableColumns.Count; col++) {
                    AceCfgObjectField column = TableColumns[col];
                    if (column.DataType == AceFieldTypes.COMMENT) {
                        continue;
                    }
                    string value = column.Values[row];
                    CompileField(writer, column.DataType, value, column.StringWidth);
                }
            }
        }

        /// <summary>
        /// Returns the byte size of one compiled value of the given type, used only for the TABLE
        /// byte-count header. For fixed-size types it matches what CompileField writes. STRING uses
        /// stringWidth, and table and COMMENT types count 0.
        /// </summary>
        private int GetFieldSize(AceFieldTypes dataType, int stringWidth) {
            int size = 0;
            switch (dataType) {
                case AceFieldTypes.IPADDRESS:
                    size = 4;
                    break;
                case AceFieldTypes.BOOL8:
                case AceFieldTypes.FLAG8:
                case AceFieldTypes.UBYTE:
                case AceFieldTypes.UCHAR:
                case AceFieldTypes.UINT8:
                case AceFieldTypes.SBYTE:
                case AceFieldTypes.SINT8:
                    size = 1;
                    break;
                case AceFieldTypes.BOOL16:
                case AceFieldTypes.FLAG16:
                case AceFieldTypes.SINT16:
                case AceFieldTypes.UINT16:
                    size = 2;
                    break;
                case AceFieldTypes.SINT32:
                case AceFieldTypes.UINT32:
                    size = 4;
                    break;
                case AceFieldTypes.STRING:
                    size = stringWidth;
                    break;
            }
            return size;
        }

        /// <summary>
        /// Numbers are parsed with TryParse, so empty, non-numeric or out-of-range text writes a
        /// zero of the type's size. For example, "300" as UINT8 writes 00, and "true" as BOOL8 also
        /// writes 00. BinaryWriter writes multi-byte values little-endian. Table and COMMENT types
        /// write nothing here.
        /// </summary>
        private void CompileField(BinaryWriter writer, AceFieldTypes dataType, string value, int stringWidth) {
            switch (dataType) {
                case AceFieldTypes.IPADDRESS: {
                        IPAddress ipAddress = new IPAddress(0);
                        if (!IPAddress.TryParse(value, out ipAddress)) {
                            ipAddress = new IPAddress(0);
                        }
                        writer.Write(ipAddress.GetAddressBytes());
                        break;
                    }
                case AceFieldTypes.BOOL8:
                case AceFieldTypes.FLAG8:
                case AceFieldTypes.UBYTE:
                case AceFieldTypes.UCHAR:
                case AceFieldTypes.UINT8: {
                        byte b = 0;
                        Byte.TryParse(value, out b);
                        writer.Write(b);
                        break;
                    }
                case AceFieldTypes.SBYTE:
                case AceFieldTypes.SINT8: {
                        sbyte sb = 0;
                        SByte.TryParse(value, out sb);
                        writer.Write(sb);
                        break;
                    }
                case AceFieldTypes.BOOL16:
                case AceFieldTypes.FLAG16:
                case AceFieldTypes.SINT16: {
                        short s = 0;
                        Int16.TryParse(value, out s);
                        writer.Write(s);
                        break;
                    }
                case AceFieldTypes.UINT16: {
                        ushort us = 0;
                        UInt16.TryParse(value, out us);
                        writer.Write(us);
                        break;
                    }
                case AceFieldTypes.SINT32: {
                        int i = 0;
                        Int32.TryParse(value, out i);
                        writer.Write(i);
                        break;
                    }
                case AceFieldTypes.UINT32: {
                        uint ui = 0;
                        UInt32.TryParse(value, out ui);
                        writer.Write(ui);
                        break;
                    }
                case AceFieldTypes.STRING: {
                        // ASCII encoding turns each non-ASCII character into '?', one byte per
                        // character.
                        byte[] data = ASCIIEncoding.ASCII.GetBytes(value);
                        WriteBytes(data, stringWidth, writer);
                        break;
                    }
                case AceFieldTypes.UINT16LIST:
                case AceFieldTypes.TABLE:
                case AceFieldTypes.RAWTABLE:
                case AceFieldTypes.COMMENT:
                    break;
            }
        }

        /// <summary>
        /// Writes a string as exactly len bytes: longer data is cut off and shorter data is padded
        /// with zero bytes. "ABC" with len 6 writes 41 42 43 00 00 00. A negative len (no width
        /// given) writes the data as it is.
        /// </summary>
        private void WriteBytes(byte[] data, int len, BinaryWriter writer) {
            if (data.Length == len) {
                writer.Write(data);
            }
            else if (len >= 0 && data.Length >= len) {
                writer.Write(data, 0, len);
            }
            else {
                writer.Write(data);
                byte pad = 0;
                // Caps the padding: with a len of 200000, a short string still writes 100000 bytes
                // in total.
                if (len > 100000) {
                    len = 100000;
                }
                for (int j = data.Length; j < len; j++) {
                    writer.Write(pad);
                }
            }
        }

        private void SetDataType(string dataTypeName) {
            // Names are trimmed and matched case-insensitively, so " uint16 " is accepted. Only
            // the three table types set HasTable, and it is never cleared here. A table type gets an
            // empty column list if it has none yet.
            switch (dataTypeName.Trim().ToUpper()) {
                case "BOOL8":
                    DataType = AceFieldTypes.BOOL8;
                    break;
                case "FLAG8":
                    DataType = AceFieldTypes.FLAG8;
                    break;
                case "UBYTE":
                    DataType = AceFieldTypes.UBYTE;
                    break;
                case "UCHAR":
                    DataType = AceFieldTypes.UCHAR;
                    break;
                case "UINT8":
                    DataType = AceFieldTypes.UINT8;
                    break;
                case "SBYTE":
                    DataType = AceFieldTypes.SBYTE;
                    break;
                case "SINT8":
                    DataType = AceFieldTypes.SINT8;
                    break;
                case "BOOL16":
                    DataType = AceFieldTypes.BOOL16;
                    break;
                case "FLAG16":
                    DataType = AceFieldTypes.FLAG16;
                    break;
                case "SINT16":
                    DataType = AceFieldTypes.SINT16;
                    break;
                case "UINT16":
                    DataType = AceFieldTypes.UINT16;
                    break;
                case "SINT32":
                    DataType = AceFieldTypes.SINT32;
                    break;
                case "UINT32":
                    DataType = AceFieldTypes.UINT32;
                    break;
                case "STRING":
                    DataType = AceFieldTypes.STRING;
                    break;
                case "IPADDRESS":
                    DataType = AceFieldTypes.IPADDRESS;
                    break;
                case "UINT16LIST":
                    DataType = AceFieldTypes.UINT16LIST;
                    HasTable = true;
                    break;
                case "TABLE":
                    DataType = AceFieldTypes.TABLE;
                    HasTable = true;
                    break;
                case "RAWTABLE":
                    DataType = AceFieldTypes.RAWTABLE;
                    HasTable = true;
                    break;
                case "COMMENT":
                    DataType = AceFieldTypes.COMMENT;
                    break;
                default:
                    // Any other name throws, including an empty one. The constructors in this
                    // class let the exception propagate to their caller.
                    throw new Exception("Unknown field Data Type");
            }
            if (HasTable && TableColumns == null) {
                TableColumns = new List<AceCfgObjectField>();
            }
        }
    }
}
