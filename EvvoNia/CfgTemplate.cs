/*
 * Reads and writes an XML configuration template that describes node types and the fields each
 * node carries. AceTemplate.ParseFromXml builds each AceNodeType from a Nodes child and stores it
 * in NodeList, keyed by type name without regard to case; each node type in turn builds its
 * AceFieldDefinition list, and table-typed fields nest further field definitions as columns. Field
 * definitions validate edited values against their data type and limits, and the definitions act
 * as factories for AceCfgObjectField and AceCfgNode instances. The SaveToXml methods write the
 * same element layout back, so a saved template can be parsed again. GenerateCompiledFilename
 * fills a node type's download file spec with parent and child instance numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace EvvoNia
{
    /// <summary>
    /// Describes one field in a template: its data type, numeric range or character limits, default
    /// value, option list and, for table types, the column definitions.
    /// </summary>
    public class AceFieldDefinition
    {
        public string Name { get; set; }
        public AceFieldTypes DataType { get; set; }
        /// <summary>
        /// MinValue and MaxValue apply only to integer types, and ValidateNewValue skips the range
        /// check when both are zero.
        /// </summary>
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        /// <summary>
        /// MinChars and MaxChars apply only to STRING; validation allows at most MaxChars - 1
        /// characters.
        /// </summary>
        public int MinChars { get; set; }
        public int MaxChars { get; set; }
        public string HelpText { get; set; }
        public string DefaultValue { get; set; }
        public string Color { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// Maps each option key (a ListValue element's Value attribute) to its display text; it
        /// stays null when the options come only from a ListRef.
        /// </summary>
        public Dictionary<string, string> Options { get; set; }
        public bool HasOptions { get; set; }
        /// <summary>
        /// Name of a shared option list given by an Options element's ListRef attribute; when it is
        /// set, SaveToXml writes it instead of any inline Options.
        /// </summary>
        public string OptionsNodeRef { get; set; }
        public bool HasTable { get; set; }
        /// <summary>
        /// Column definitions, filled only for TABLE, RAWTABLE and UINT16LIST fields whose XML has
        /// element children under Fields.
        /// </summary>
        public List<AceFieldDefinition> TableDefinition { get; set; }
        /// <summary>
        /// ValidateNewValue resets both flags and then sets them, so they describe only the most
        /// recent value checked.
        /// </summary>
        public bool HasSoftError { get; set; }
        public bool HasHardError { get; set; }


        /// <summary>
        /// Starting defaults: the type is UINT16 with no minimum and Int32.MaxValue upper limits,
        /// and there are no options and no table.
        /// </summary>
        public AceFieldDefinition()
        {
            Name = string.Empty;
            DataType = AceFieldTypes.UINT16;
            MinValue = 0;
            MaxValue = Int32.MaxValue;
            MinChars = 0;
            MaxChars = Int32.MaxValue;
            HelpText = string.Empty;
            DefaultValue = string.Empty;
            Color = string.Empty;
            IsReadOnly = false;
            HasOptions = false;
            Options = null;
            OptionsNodeRef = null;
            HasTable = false;
            TableDefinition = null;

            // Use these fields to keep track of error conditions
            //    (otherwise we have to inspect all the fields to draw the table)
            //    HasSoftError means it has a soft error that it can recover from (such as value out of range)
            //   HasHardError means it cannot recover from this error (such as inability to parse or cast the value)
            HasHardError = false;
            HasSoftError = false;
        }


        /// <summary>
        /// Deep copy: the Options dictionary and every column definition are copied again, so
        /// editing the copy does not change the original. Options and columns are copied only when
        /// the matching Has flag is true. The error flags are not copied; they stay false from the
        /// default constructor.
        /// </summary>
        public AceFieldDefinition( AceFieldDefinition original )
            : this()
        {
            this.Name = original.Name;
            this.DataType = original.DataType;
            this.MinValue = original.MinValue;
            this.MaxValue = original.MaxValue;
            this.MinChars = original.MinChars;
            this.MaxChars = original.MaxChars;
            this.HelpText = original.HelpText;
            this.DefaultValue = original.DefaultValue;
            this.Color = original.Color;
            this.IsReadOnly = original.IsReadOnly;
            this.HasOptions = original.HasOptions;
            this.OptionsNodeRef = original.OptionsNodeRef;
            this.HasTable = original.HasTable;

            if ( this.HasOptions )
            {
                if ( original.Options != null )
                {
                    this.Options = new Dictionary<string, string>( original.Options );
                }
            }

            if ( this.HasTable )
            {
                if ( original.TableDefinition != null )
                {
                    this.TableDefinition = new List<AceFieldDefinition>();
                    foreach ( AceFieldDefinition origChildField in original.TableDefinition )
                    {
                        // Recursion copies nested column definitions to any depth.
                        this.TableDefinition.Add( new AceFieldDefinition( origChildField ) );
                    }
                }
            }
        }


        /// <summary>
        /// Builds a new field instance whose Value starts as DefaultValue. When the XML constructor
        /// built this definition, DefaultValue has already been corrected by SetSafeDefaultValue.
        /// For table fields, each column definition is turned into an instance recursively, in the
        /// same order.
        /// </summary>
        public AceCfgObjectField CreateInstance()
        {
            AceCfgObjectField fieldInstance = new AceCfgObjectField( this.Name, this.DataType.ToString(), this.MaxChars, -1 );
            fieldInstance.HelpText = this.HelpText;
            fieldInstance.Value = this.DefaultValue;
            fieldInstance.HasTable = this.HasTable;

            if (this.HasTable )
            {
                fieldInstance.TableColumns = new List<AceCfgObjectField>();
                foreach (AceFieldDefinition columnDef in TableDefinition )
                {
                    AceCfgObjectField columnInstance = columnDef.CreateInstance();
                    fieldInstance.TableColumns.Add( columnInstance );
                }
            }

            return( fieldInstance ); //--> 
        }

        /// <summary>
        /// SetDataType throws when the name is not a known type, so this constructor throws too.
        /// </summary>
        public AceFieldDefinition( string fieldTypeName )
            : this()
        {
            this.SetDataType( fieldTypeName );
        }


        /// <summary>
        /// Reads all attributes first and child elements second, so when the Value, Options and
        /// Fields children are handled, DataType and the limits already hold their final values
        /// whatever the attribute order. A numeric attribute that does not parse leaves the default
        /// from the constructor, and unknown attributes and children are ignored. When the DataType
        /// attribute is missing, the type stays UINT16.
        /// </summary>
        public AceFieldDefinition( XmlNode node )
            : this()
        {
            int intValue = 0;

            foreach ( XmlAttribute attrib in node.Attributes )
            {
                switch ( attrib.Name )
                {
                    case "Name":
                        this.Name = attrib.Value;
                        break;

                    case "DataType":
                        this.SetDataType( attrib.Value );
                        break;

                    case "Color":
                        this.Color = attrib.Value;
                        break;

                    case "MinValue":
                        // TryParse overwrites intValue in either case; on failure the break leaves
                        // MinValue at its previous value.
                        intValue = 0;
                        if ( !Int32.TryParse( attrib.Value, out intValue ) )
                        {
                            break;
                        }

                        this.MinValue = intValue;
                        break;

                    case "MaxValue":
                        intValue = 0;
                        if ( !Int32.TryParse( attrib.Value, out intValue ) )
                        {
                            break;
                        }

                        this.MaxValue = intValue;
                        break;

                    case "MinChars":
                        intValue = 0;
                        if ( !Int32.TryParse( attrib.Value, out intValue ) )
                        {
                            break;
                        }

                        this.MinChars = intValue;
                        break;

                    case "MaxChars":
                        intValue = 0;
                        // This case has the same effect as the three above: the value is stored
                        // only when parsing succeeds.
                        if ( Int32.TryParse( attrib.Value, out intValue ) )
                        {
                            this.MaxChars = intValue;
                        }
                        break;
                }
            }

            foreach ( XmlNode childNode in node.ChildNodes )
            {
                switch ( childNode.Name )
                {
                    case "HelpText":
                        this.HelpText = childNode.InnerText;
                        break;

                    case "Value":
                        // The template's default is stored first and then replaced if it fails
                        // validation, for example "abc" for a UINT8 field becomes MinValue.
                        this.DefaultValue = childNode.InnerText;
                        this.SetSafeDefaultValue();
                        break;

                    case "Options":
                        // A lone ListRef attribute marks the options as a reference to a list
                        // elsewhere; with any other attributes, or more than one, the inline
                        // ListValue branch runs instead.
                        if ( childNode.Attributes.Count == 1 && childNode.Attributes[0].Name.Equals( "ListRef" ) )
                        {
                            this.HasOptions = true;
                            this.OptionsNodeRef = childNode.Attributes[0].Value;
                        }
                        else
                        {
                            foreach ( XmlNode optionNode in childNode.ChildNodes )
                            {
                                // A ListValue is used only when it has exactly one attribute,
                                // named Value. A repeated key makes Dictionary.Add throw, and that
                                // exception ends the whole parse.
                                if ( optionNode.Name.Equals( "ListValue" ) && optionNode.Attributes.Count == 1 && optionNode.Attributes[0].Name.Equals( "Value" ) )
                                {
                                    this.HasOptions = true;

                                    if ( this.Options == null )
                                    {
                                        this.Options = new Dictionary<string, string>();
                                    }

                                    string value = optionNode.InnerText;
                                    string key = optionNode.Attributes[0].Value;
                                    this.Options.Add( key, value );
                                }
                            }
                        }
                        break;

                    case "Fields":
                        // Fields is honoured only for the three table-like types; for any other
                        // type the element is ignored. The type must already be known here, which
                        // the attribute pass guarantees.
                        if ( this.DataType == AceFieldTypes.TABLE || this.DataType == AceFieldTypes.RAWTABLE || this.DataType == AceFieldTypes.UINT16LIST )
                        {
                            foreach ( XmlNode fieldNode in childNode.ChildNodes.OfType<XmlElement>() )
                            {
                                // look for the fields in the Table definition

                                this.HasTable = true;

                                if ( this.TableDefinition == null )
                                {
                                    this.TableDefinition = new List<AceFieldDefinition>();
                                }

                                // Each child element is parsed as a field; comments are skipped.
                                AceFieldDefinition tableField = new AceFieldDefinition( fieldNode );
                                // Each column is a full field definition, so its own Value default
                                // is also made safe and it can nest Fields of its own.
                                this.TableDefinition.Add( tableField );
                            }
                        }
                        break;
                }
            }
        }


        // This is to make sure that the initial default value specified in the template is safe (valid) for the first field creation
        private void SetSafeDefaultValue()
        {
            // Call the ValidateNewValue "setting" it to the default value, which will then return a good looking default value

            string safeValue;
            string message;

            // ValidateNewValue also sets HasSoftError and HasHardError here as a side effect. Its
            // corrected value is discarded, and a fixed fallback for each type is used instead.
            bool isSafe = this.ValidateNewValue( this.DefaultValue, out message, out safeValue );

            if ( !isSafe )
            {
                if ( this.IsIntegerType() )
                {
                    // A value out of range falls back to the minimum rather than the clamped
                    // limit: with MinValue 1, MaxValue 10 and Value "50", the default becomes "1",
                    // not "10".
                    this.DefaultValue = this.MinValue.ToString();
                }
                else if ( this.DataType == AceFieldTypes.STRING )
                {
                    // A string that is too short or too long becomes MinChars asterisks, for
                    // example "***" when MinChars is 3, or the empty string when MinChars is 0.
                    this.DefaultValue = string.Empty.PadRight( this.MinChars, '*' );
                }
                else if ( this.DataType == AceFieldTypes.IPADDRESS )
                {
                    this.DefaultValue = "0.0.0.0";
                }
            }
        }


        /// <summary>
        /// Returns true when newValue is acceptable. errorMessage is null in that case, and
        /// correctedValue equals newValue. Otherwise errorMessage explains the problem and
        /// correctedValue holds a suggested replacement. HasSoftError marks a value that can be
        /// fixed by clamping or padding; HasHardError marks a wrong format or a string that is too
        /// long.
        /// </summary>
        public bool ValidateNewValue( string newValue, out string errorMessage, out string correctedValue )
        {
            bool isValid = false;
            errorMessage = null;
            this.HasSoftError = false;
            this.HasHardError = false;
            // correctedValue starts as the input, so paths that find no problem return it
            // unchanged.
            correctedValue = newValue;

            if ( this.IsIntegerType() )
            {
                byte byteValue;
                sbyte sbyteValue;
                short shortValue;
                ushort ushortValue;
                int intValue;
                uint uintValue;


                // The first check is that the text fits the type's storage width: for a UINT8
                // field, "256" fails Byte.TryParse and is a hard error, while "255" passes.
                switch ( this.DataType )
                {
                    case AceFieldTypes.UBYTE:
                    case AceFieldTypes.UINT8:
                    case AceFieldTypes.UCHAR:
                    case AceFieldTypes.FLAG8:
                    case AceFieldTypes.BOOL8:
                        if ( !Byte.TryParse( newValue, out byteValue ) )
                        {
                            this.HasHardError = true;
                        }
                        break;

                    case AceFieldTypes.SBYTE:
                    case AceFieldTypes.SINT8:
                        if ( !SByte.TryParse( newValue, out sbyteValue ) )
                        {
                            this.HasHardError = true;
                        }
                        break;

                    case AceFieldTypes.SINT16:
                    case AceFieldTypes.FLAG16:
                    case AceFieldTypes.BOOL16:
                        if ( !Int16.TryParse( newValue, out shortValue ) )
                        {
                            this.HasHardError = true;
                        }
                        break;

                    case AceFieldTypes.UINT16:
                        if ( !UInt16.TryParse( newValue, out ushortValue ) )
                        {
                            this.HasHardError = true;
                        }
                        break;

                    case AceFieldTypes.SINT32:
                        if ( !Int32.TryParse( newValue, out intValue ) )
                        {
                            this.HasHardError = true;
                        }
                        break;

                    case AceFieldTypes.UINT32:
                        if ( !UInt32.TryParse( newValue, out uintValue ) )
                        {
                            this.HasHardError = true;
                        }
                        break;
                }

                // Assume caller will check errorMessage for null as an indication
                //     of change in value and passing back the correctedValue
                if ( this.HasHardError )
                {
                    errorMessage = ( string.Format( "Value is invalid format for data type: {0}", this.DataType.ToString() ) );
                    // A value in the wrong format cannot be clamped, so the suggestion falls back
                    // to the template default.
                    correctedValue = this.DefaultValue;
                }
                else
                {
                    // Data type is good, now just make sure it's not out of min/max range
                    long value = 0;

                    if ( Int64.TryParse( newValue, out value ) )
                    {
                        // The range check runs unless both limits are zero. Because the limits are
                        // ints and MaxValue defaults to Int32.MaxValue, a UINT32 value such as
                        // "4000000000" passes UInt32.TryParse but then gets a soft error, and
                        // correctedValue becomes "2147483647".
                        if ( this.MaxValue != 0 || this.MinValue != 0 )
                        {
                            if ( value > this.MaxValue )
                            {
                                this.HasSoftError = true;
                                errorMessage = string.Format( "Value out of range; must be no more than {0}", this.MaxValue );
                                // Example: with MaxValue 100, "150" sets HasSoftError, and
                                // correctedValue becomes "100".
                                correctedValue = this.MaxValue.ToString();
                            }
                            else if ( value < this.MinValue )
                            {
                                this.HasSoftError = true;
                                errorMessage = string.Format( "Value out of range; must be at least {0}", this.MinValue );
                                correctedValue = this.MinValue.ToString();
                            }
                        }
                    }
                    else
                    {
                        errorMessage = "Cannot parse value as an integer";
                    }
                }

                // Integer types count as valid only when no step above set an error message.
                isValid = string.IsNullOrEmpty( errorMessage );
            }
            else if ( this.DataType == AceFieldTypes.STRING )
            {
                // For STRING, newValue must not be null; the Length read would throw.
                int charLength = newValue.Length;

                if ( charLength < this.MinChars )
                {
                    this.HasSoftError = true;
                    // Using MaxChars - 1 because strings have an extra char at end for the validity byte
                    errorMessage = string.Format( "The value must be between {0} and {1} characters long; it is {2} characters now.", this.MinChars, ( this.MaxChars - 1 ), charLength );
                    // Example: with MinChars 4, "ab" is padded to "ab**" as the suggestion.
                    correctedValue = newValue.PadRight( this.MinChars, '*' );
                }
                else if ( charLength > ( this.MaxChars - 1 ) )
                {
                    this.HasHardError = true;
                    // Using MaxChars - 1 because strings have an extra char at end for the validity byte
                    errorMessage = string.Format( "The value must be between {0} and {1} characters long; it is {2} characters now.", this.MinChars, ( this.MaxChars - 1 ), charLength );
                    // Example: with MaxChars 9, "abcdefghij" (10 characters) becomes "abcdefgh",
                    // the 8 characters allowed.
                    correctedValue = newValue.Substring( 0, this.MaxChars - 1 ); // just chop off the end stuff
                }
                else
                {
                    isValid = true;
                }
            }
            else if ( this.DataType == AceFieldTypes.IPADDRESS )
            {
                System.Net.IPAddress ipAddress;
                // Anything IPAddress.TryParse accepts passes, including IPv6 text; there is no
                // range or length check.
                if ( !System.Net.IPAddress.TryParse( newValue, out ipAddress ) )
                {
                    this.HasHardError = true;
                    correctedValue = "0.0.0.0";
                    errorMessage = "The value does not represent a valid TCP/IP address (example: 192.168.0.1)";
                }
                else
                {
                    isValid = true;
                }
            }
            else
            {
                // TABLE and RAWTABLE also land here, since they are neither integer, STRING nor
                // IPADDRESS.
                isValid = true; // Catch-all for UINT16LIST, COMMENT
            }

            return ( isValid );     //--------------->
        }

        /// <summary>
        /// Matching ignores surrounding spaces and case, so " uint16 " gives UINT16. HasTable is
        /// cleared first, and only UINT16LIST, TABLE and RAWTABLE set it again.
        /// </summary>
        public void SetDataType( string dataTypeName )
        {
            this.HasTable = false;  //  default

            switch ( dataTypeName.Trim().ToUpper() )
            {
                case "BOOL8":
                    this.DataType = AceFieldTypes.BOOL8;
                    break;

                case "FLAG8":
                    this.DataType = AceFieldTypes.FLAG8;
                    break;

                case "UBYTE":
                    this.DataType = AceFieldTypes.UBYTE;
                    break;

                case "UCHAR":
                    this.DataType = AceFieldTypes.UCHAR;
                    break;

                case "UINT8":
                    this.DataType = AceFieldTypes.UINT8;
                    break;

                case "SBYTE":
                    this.DataType = AceFieldTypes.SBYTE;
                    break;

                case "SINT8":
                    this.DataType = AceFieldTypes.SINT8;
                    break;

                case "BOOL16":
                    this.DataType = AceFieldTypes.BOOL16;
                    break;

                case "FLAG16":
                    this.DataType = AceFieldTypes.FLAG16;
                    break;

                case "SINT16":
                    this.DataType = AceFieldTypes.SINT16;
                    break;

                case "UINT16":
                    this.DataType = AceFieldTypes.UINT16;
                    break;

                case "SINT32":
                    this.DataType = AceFieldTypes.SINT32;
                    break;

                case "UINT32":
                    this.DataType = AceFieldTypes.UINT32;
                    break;

                case "STRING":
                    this.DataType = AceFieldTypes.STRING;
                    break;

                case "IPADDRESS":
                    this.DataType = AceFieldTypes.IPADDRESS;
                    break;

                case "UINT16LIST":
                    this.DataType = AceFieldTypes.UINT16LIST;
                    this.HasTable = true;
                    break;

                case "TABLE":
                    this.DataType = AceFieldTypes.TABLE;
                    this.HasTable = true;
                    break;

                case "RAWTABLE":
                    this.DataType = AceFieldTypes.RAWTABLE;
                    this.HasTable = true;
                    break;

                case "COMMENT":
                    this.DataType = AceFieldTypes.COMMENT;
                    break;

                default:
                    // On an unknown name, HasTable has already been cleared and DataType keeps its
                    // previous value. The exception propagates out of the XML constructors and
                    // ParseFromXml.
                    throw ( new Exception( "Unknown field Data Type" ) );
            }
        }

        /// <summary>
        /// These thirteen types, including the FLAG and BOOL kinds, go through integer parsing and
        /// range validation and have MinValue and MaxValue saved.
        /// </summary>
        public bool IsIntegerType()
        {
            bool isInt = false;

            switch ( this.DataType )
            {
                case AceFieldTypes.UINT8:
                case AceFieldTypes.UBYTE:
                case AceFieldTypes.SINT8:
                case AceFieldTypes.SBYTE:
                case AceFieldTypes.UCHAR:
                case AceFieldTypes.UINT16:
                case AceFieldTypes.SINT16:
                case AceFieldTypes.UINT32:
                case AceFieldTypes.SINT32:
                case AceFieldTypes.FLAG8:
                case AceFieldTypes.BOOL8:
                case AceFieldTypes.FLAG16:
                case AceFieldTypes.BOOL16:
                    isInt = true;
                    break;
            }

            return ( isInt );   //--------------->
        }

        /// <summary>
        /// Only STRING counts as a character type; IPADDRESS does not, so it saves no character
        /// limits.
        /// </summary>
        public bool IsCharacterType()
        {
            if ( this.DataType == AceFieldTypes.STRING )
            {
                return ( true );    // ----------->
            }

            return ( false );   //--------------->
        }

        /// <summary>
        /// Writes a Field element in the layout the XML constructor reads, and enum names
        /// round-trip through SetDataType. Only the limits that matter for the type are written,
        /// and table fields get nested Fields instead of a Value. The element is appended to
        /// parentElement only after all of its children are built.
        /// </summary>
        public void SaveToXml( XmlDocument xml, XmlElement parentElement )
        {
            XmlElement elementData;

            // watch out! If we aren't going to write these data types, their validation will fail the next time we test for structural integrity

            XmlElement fieldElement = xml.CreateElement( "Field" );

            fieldElement.SetAttribute( "Name", this.Name );

            fieldElement.SetAttribute( "DataType", this.DataType.ToString() );

            if ( !string.IsNullOrEmpty( this.Color ) )
            {
                fieldElement.SetAttribute( "Color", this.Color );
            }

            // Limits are written only for non-table integer or STRING fields; other types omit
            // them, and on reload they return to the constructor defaults.
            if ( !this.HasTable )
            {
                if ( this.IsCharacterType() )
                {
                    fieldElement.SetAttribute( "MinChars", this.MinChars.ToString() );
                    fieldElement.SetAttribute( "MaxChars", this.MaxChars.ToString() );
                }

                if ( this.IsIntegerType() )
                {
                    fieldElement.SetAttribute( "MinValue", this.MinValue.ToString() );
                    fieldElement.SetAttribute( "MaxValue", this.MaxValue.ToString() );
                }
            }

            if ( !string.IsNullOrEmpty( this.HelpText ) )
            {
                elementData = xml.CreateElement( "HelpText" );
                elementData.InnerText = this.HelpText;
                fieldElement.AppendChild( elementData );
            }

            if ( !this.HasTable )   // Tables will fail on this ... should really make them validate before doing this function
            {
                elementData = xml.CreateElement( "Value" );
                elementData.InnerText = this.DefaultValue;
                fieldElement.AppendChild( elementData );
            }

            // A ListRef takes precedence: when both a reference and inline Options exist, only the
            // reference is saved.
            if ( this.HasOptions && !string.IsNullOrEmpty( this.OptionsNodeRef ) )
            {
                XmlElement optionsElement = xml.CreateElement( "Options" );
                optionsElement.SetAttribute( "ListRef", this.OptionsNodeRef );
                fieldElement.AppendChild( optionsElement );
            }
            else if ( this.HasOptions && this.Options.Count > 0 )
            {
                XmlElement optionsElement = xml.CreateElement( "Options" );

                foreach ( KeyValuePair<string, string> listItem in this.Options )
                {
                    elementData = xml.CreateElement( "ListValue" );
                    elementData.SetAttribute( "Value", listItem.Key );
                    elementData.InnerText = listItem.Value;
                    optionsElement.AppendChild( elementData );
                }

                fieldElement.AppendChild( optionsElement );
            }

            if ( this.HasTable )
            {
                // A table with no column list is still saved, after a warning; it is written
                // without a Fields element, and an empty list is also written that way.
                if ( this.TableDefinition == null )
                {
                    MessageBox.Show("The template for the table '" + this.Name + "' is missing or corrupt.  Template will still be saved but needs to be fixed before using.", "Bad Template");
                }
                else if ( this.TableDefinition.Count > 0 )
                {
                    XmlElement tableElement = xml.CreateElement( "Fields" );

                    foreach ( AceFieldDefinition tableField in this.TableDefinition )
                    {
                        tableField.SaveToXml( xml, tableElement );
                    }

                    fieldElement.AppendChild( tableElement );
                }
            }

            parentElement.AppendChild( fieldElement );
        }
    }


    /// <summary>
    /// Describes one node type: its name, allowed child type names, instance limits, the download
    /// file spec with instance placeholders, and the field definitions that each instance of the
    /// type receives.
    /// </summary>
    public class AceNodeType
    {
        /// <summary>
        /// Raw stored maximum; reads go through the MaximumInstance getter, which may return
        /// MinimumInstance instead.
        /// </summary>
        private int maxInstance;

        public bool Enabled { get; set; }

        public string CompiledFileSpec { get; set; }

        public string IconFileName { get; set; }

        public string TypeName { get; set; }

        public string Parent { get; set; }

        public string HelpText { get; set; }

        public int MaximumInstance 
        { 
            // The Min/Max Instance fields are used in the compiled filename spec.
            // For example, $ means that a number, like 001, is substituted.
            // Multiple instances of this type may have the same parent... For example: 
			//      Multiple Motion Profiles exist in the same software
			//		Multiple Relays
			//		Multiple Input Devices & Busses in a Control Module
			// Since this instance number needs to be substituted in the file name, apparently
			//     you can never specify an unlimited number; once this number hits 999, it would look weird and work bad
	
			// This getter must check to see that we're not holding a fake "max number"
			//      as -1 (which probably shouldn't be here anyway)
			//		or Int32.Max (which was an invalid value originally, but seemed to work OK ?)
			//		These fake numbers really aren't good for anything and don't make sense, since we check
			//			to see if there's an instance spec in the compiled file name anyway.
			get 
			{ 
				if ( !string.IsNullOrEmpty( this.CompiledFileSpec ) )
				{
					
					// Example: "CM$.R##" splits into "CM$" and "R##"; the second part ends with
					// '#', so the stored maximum is returned. For "R##X.CFG", no part ends with
					// '#', so MinimumInstance is returned.
					string[] extensionParts = CompiledFileSpec.Split('.');
					if (extensionParts != null) // wasn't sure if it would return empty array or null
					{
						foreach (string extensionPart in extensionParts)
						{
							if ( extensionPart.EndsWith( "#" ) ) 
							{
								return maxInstance; // this is genuine
							}
						}
					}
					return ( this.MinimumInstance ); // someone messed up, so return min, indicating singleton
				}	

				// With no file spec, the stored value is returned as is, which is Int32.MaxValue
				// unless something else set it.
				return maxInstance;	// seems like a goofy default
			} 

			set { maxInstance = value; }
		}

        public int MinimumInstance { get; set; }


        public List<AceFieldDefinition> Fields { get; set; }

        /// <summary>
        /// Type names of the node types allowed as children, read from the Children element's inner
        /// text.
        /// </summary>
        public List<string> Children = new List<string>();

        public AceNodeType()
        {
            Enabled = true;
            CompiledFileSpec = string.Empty;
            IconFileName = string.Empty;
            TypeName = string.Empty;
            HelpText = string.Empty;
            MinimumInstance = 0;
            // This goes through the setter, but later reads may still return MinimumInstance
            // because of the getter's spec check.
            MaximumInstance = Int32.MaxValue;
            Fields = new List<AceFieldDefinition>();
        }

        public AceNodeType( string name )
            : this()
        {
            this.TypeName = name;
        }


        public AceNodeType( AceNodeType original )
            : this()
        {
            this.Enabled = original.Enabled;
            this.CompiledFileSpec = original.CompiledFileSpec;
            this.IconFileName = original.IconFileName;
            this.TypeName = original.TypeName;
            this.Parent = original.Parent;
            this.HelpText = original.HelpText;
            // The value is read through the original's getter, so the copy stores the effective
            // maximum (possibly MinimumInstance), not the raw one.
            this.MaximumInstance = original.MaximumInstance;
            this.MinimumInstance = original.MinimumInstance;
            // Fields are deep-copied below, and Children gets a new list, so the copy can be
            // edited on its own.
            this.Children = new List<string>( original.Children );

            foreach ( AceFieldDefinition origField in original.Fields )
            {
                this.Fields.Add( new AceFieldDefinition( origField ) );
            }
        }


        /// <summary>
        /// The type name comes from the first attribute, whatever its name. Properties, Fields and
        /// Children are read from child elements, and MinInstance or MaxInstance text that does not
        /// parse leaves the defaults. Parent is not read here.
        /// </summary>
        public AceNodeType( XmlNode node )
            : this()
        {
            // The "(special) child" node <Child ...> will be the outer element of this function call, not the "Node"

            // filename = attributes[0] = Name
            if ( node.Attributes.Count > 0 )
            {
                this.TypeName = node.Attributes[0].Value;
            }

            if ( node.HasChildNodes )
            {
                foreach ( XmlNode attNode in node.ChildNodes )
                {
                    if ( attNode.Name.Equals( "Properties" ) && attNode.HasChildNodes )
                    {
						int result;
                        foreach ( XmlNode valueNode in attNode.ChildNodes )
                        {
                            switch ( valueNode.Name )
                            {
                                case "DownFile":
                                    this.CompiledFileSpec = valueNode.InnerText;
                                    break;

                                case "MinInstance":
									if ( !Int32.TryParse( valueNode.InnerText, out result ) ) 
									{
										break;
									}
									this.MinimumInstance = result;
                                    break;

                                case "MaxInstance":
									if ( !Int32.TryParse( valueNode.InnerText, out result ) ) 
									{
										break;
									}
									this.MaximumInstance = result;
                                    break;

                                case "IconFile":
                                    this.IconFileName = valueNode.InnerText;
                                    break;

                                case "HelpText":
                                    this.HelpText = valueNode.InnerText;
                                    break;
                            }
                        }
                    }
                    else if ( attNode.Name.Equals( "Fields" ) && attNode.HasChildNodes )
                    {
                        // OfType<XmlElement>() skips comments and text, so only real elements
                        // become field definitions; an unknown DataType throws from here.
                        foreach ( XmlNode field in attNode.ChildNodes.OfType<XmlElement>() )
                        {
                            AceFieldDefinition fieldDefinition = new AceFieldDefinition( field );
                            this.Fields.Add( fieldDefinition );
                        }
                    }
                    else if ( attNode.Name.Equals( "Children" ) && attNode.HasChildNodes )
                    {
                        foreach ( XmlNode child in attNode.ChildNodes.OfType<XmlElement>() )
                        {
                            this.Children.Add( child.InnerText );
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Creates a node instance named name, with one field instance per definition in the same
        /// order. Help text is blanked on each node field, but table columns keep theirs.
        /// </summary>
        public AceCfgNode CreateInstance( string name, int instance, string parentName )
        {
            AceCfgNode nodeInstance = new AceCfgNode( name, this.TypeName );

            nodeInstance.Instance = instance;
            nodeInstance.Parent = parentName;

            foreach ( AceFieldDefinition fieldNode in this.Fields )
            {
                AceCfgObjectField fieldInstance = fieldNode.CreateInstance();
                fieldInstance.HelpText = string.Empty;  // Nodes don't need this.  Maybe?
                nodeInstance.Fields.Add( fieldInstance );
            }

            return ( nodeInstance );        // ---------->
        }


        /// <summary>
        /// Linear, case-sensitive search that returns the first field whose name matches, or null
        /// when none does.
        /// </summary>
        public AceFieldDefinition FindFieldOfType( string fieldName )
        {
            AceFieldDefinition field = null;

            if ( this.Fields.Count > 0 )
            {
                foreach ( AceFieldDefinition fieldNode in this.Fields )
                {
                    if ( fieldNode.Name.Equals( fieldName ) )
                    {
                        field = fieldNode;
                        break;
                    }
                }
            }

            return ( field );   // ------------->
        }

        /// <summary>
        /// Writes a Node element in the layout the XML constructor reads. MinInstance and
        /// MaxInstance are always written, and MaxInstance is the getter's effective value.
        /// Children are written as Node elements whose text is the type name; the reader accepts
        /// any element name there. Parent is not saved.
        /// </summary>
        public void SaveToXml( XmlDocument xml, XmlElement parentElement )
        {
            // watch out! If we aren't going to write these data types, their validation will fail the next time we test for structural integrity

            XmlElement nodeElement = xml.CreateElement( "Node" );

            nodeElement.SetAttribute( "Name", this.TypeName );

            XmlElement propertiesElement = xml.CreateElement( "Properties" );

            if ( !string.IsNullOrEmpty( this.CompiledFileSpec ) )
            {
                XmlElement downFileElement = xml.CreateElement( "DownFile" );
                downFileElement.InnerText = this.CompiledFileSpec;
                propertiesElement.AppendChild( downFileElement );
            }

            XmlElement minInstanceElement = xml.CreateElement( "MinInstance" );
            minInstanceElement.InnerText = this.MinimumInstance.ToString();
            propertiesElement.AppendChild( minInstanceElement );

            XmlElement maxInstanceElement = xml.CreateElement( "MaxInstance" );
            maxInstanceElement.InnerText = this.MaximumInstance.ToString();
            propertiesElement.AppendChild( maxInstanceElement );

            if ( !string.IsNullOrEmpty( this.IconFileName ) )
            {
                XmlElement iconFileElement = xml.CreateElement( "IconFile" );
                iconFileElement.InnerText = this.IconFileName;
                propertiesElement.AppendChild( iconFileElement );
            }

            if ( !string.IsNullOrEmpty( this.HelpText ) )
            {
                XmlElement helpTextElement = xml.CreateElement( "HelpText" );
                helpTextElement.InnerText = this.HelpText;
                propertiesElement.AppendChild( helpTextElement );
            }

            nodeElement.AppendChild( propertiesElement );

            if ( this.Fields != null && this.Fields.Count > 0 )
            {
                XmlElement fieldsElement = xml.CreateElement( "Fields" );

                foreach ( AceFieldDefinition field in this.Fields )
                {
                    field.SaveToXml( xml, fieldsElement );
                }

                nodeElement.AppendChild( fieldsElement );
            }

            if ( this.Children != null && this.Children.Count > 0 )
            {
                XmlElement childrenElement = xml.CreateElement( "Children" );

                foreach ( string child in this.Children )
                {
                    XmlElement childElement = xml.CreateElement( "Node" );
                    childElement.InnerText = child;
                    childrenElement.AppendChild( childElement );
                }

                nodeElement.AppendChild( childrenElement );
            }

            parentElement.AppendChild( nodeElement );
        }
    }


    public class AceTemplate
    {
        /// <summary>
        /// Keyed by TypeName, ignoring case with the invariant culture, so "Relay" and "RELAY"
        /// count as the same key and the second Add throws.
        /// </summary>
        public Dictionary<string, AceNodeType> NodeList;


        public AceTemplateProperties DefaultProperties { get; set; }

        public string Name { get; set; }

        public int Version { get; set; }

        public AceNodeType Nodes { get; set; }

        /// <summary>
        /// Type name looked up by CreateRootChildInstance to build the top of the instance tree.
        /// </summary>
        public string RootNodeType { get; set; }


        public AceTemplate()
        {
            this.DefaultProperties = new AceTemplateProperties();
            this.NodeList = new Dictionary<string, AceNodeType>(StringComparer.InvariantCultureIgnoreCase);
            this.RootNodeType = string.Empty;
            this.Nodes = null;
            this.Name = string.Empty;
            this.Version = 0;
        }


        /// <summary>
        /// Returns null when no type has that name, ignoring case; a null typeName makes
        /// TryGetValue throw.
        /// </summary>
        public AceNodeType FindNodeOfType( string typeName )
        {
            AceNodeType node;

            if ( !NodeList.TryGetValue( typeName, out node ) )
            {
                node = null;
            }

            return node; //--------------->
        }

        /// <summary>
        /// Returns an empty string when the type is unknown or has no file spec. Example: spec
        /// "CM$$.R##" with parent "3" and child 12 gives "CM03.R12"; the parent value is
        /// zero-padded to the two '$' characters.
        /// </summary>
        public string GenerateCompiledFilename( string parentInstance, int childInstanceNumber, string childObjectType )
        {
            string compiledFilename = string.Empty;

            // Look-up the compiled file spec from the child object type
            AceNodeType childObject = this.FindNodeOfType( childObjectType );

            if ( childObject != null && !string.IsNullOrEmpty( childObject.CompiledFileSpec ) )
            {
                // Replace $ with parentInstanceNumber
                string fileSpec = childObject.CompiledFileSpec;
                compiledFilename = this.FileSpecSubstitution( fileSpec, '$', parentInstance );

                // Replace # with childInstanceNumber
                compiledFilename = this.FileSpecSubstitution( compiledFilename, '#', childInstanceNumber.ToString() );
            }

            return compiledFilename;    // ---------> 
        }


        /// <summary>
        /// Removing a name that is not present is not an error. If newChild's name matches another
        /// remaining entry, the Add throws after the old entry is already gone.
        /// </summary>
        public void ReplaceChild( string oldTypeName, AceNodeType newChild )
        {
            NodeList.Remove( oldTypeName );
            this.AddChildToTree( newChild );
        }


        /// <summary>
        /// Returns null when RootNodeType names no known type. Otherwise the instance is named
        /// after its type, uses instance number 0 and has the parent name "ROOT".
        /// </summary>
        public AceCfgNode CreateRootChildInstance()
        {
            AceCfgNode rootInstance = null;

            // Find the node from the RootNodeType and create an instance of it
            AceNodeType rootChild  = this.FindNodeOfType( this.RootNodeType );

            if ( rootChild != null )
            {
                rootInstance = rootChild.CreateInstance( rootChild.TypeName, 0, "ROOT" );
            }

            return ( rootInstance );    // --------------> 
        }


        public bool AddChildToTree( AceNodeType newChild )
        {
            // Dictionary.Add throws on a duplicate name (ignoring case), so this method returns
            // true or throws; it never returns false.
            this.NodeList.Add( newChild.TypeName, newChild );

            return ( true ); // ------------> 
        }


        /// <summary>
        /// Adds to the existing state rather than replacing it, so parsing the same file twice into
        /// one template throws on the first repeated type name. Any exception from a field or node
        /// leaves the node types read so far in NodeList.
        /// </summary>
        public void ParseFromXml( string xmlFileName )
        {
            // Make sure we have some data

            XmlDocument xml = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            xml.XmlResolver = null;
            using ( FileStream fs = new FileStream( xmlFileName, FileMode.Open, FileAccess.Read, FileShare.Read ) )
            {
                xml.Load( fs );
            }

            // Only a document with exactly two top-level nodes, such as the declaration plus
            // Template that SaveToXml writes, is read. Any other count is silently ignored, and
            // the template stays unchanged.
            if ( xml.HasChildNodes && xml.ChildNodes.Count == 2 )            // Skip encoding only line
            {
                foreach ( XmlNode node in xml.ChildNodes )
                {
                    if ( node.NodeType == XmlNodeType.Element && node.Name.Equals( "Template" ) )
                    {
                        // Get information about the document

                        if ( node.Attributes.Count > 0 )
                        {
                            foreach ( XmlAttribute attrib in node.Attributes )
                            {
                                switch ( attrib.Name )
                                {
                                    case "Name":
                                        this.Name = attrib.Value;
                                        break;

                                    case "RootNode":
                                        this.RootNodeType = attrib.Value;
                                        break;

                                    case "Version":
                                        int intValue = 0;
                                        if ( Int32.TryParse( attrib.Value, out intValue ) )
                                        {
                                            this.Version = intValue;
                                        }
                                        break;
                                }
                            }
                        }

                        // Find the node list and default properties

                        foreach ( XmlNode templateNode in node.ChildNodes )
                        {
                            switch ( templateNode.Name )
                            {
                                case "DefaultProperties" :
                                    // A DefaultProperties element replaces the empty properties
                                    // object created in the constructor.
                                    this.DefaultProperties = new AceTemplateProperties( templateNode );
                                    break;

                                case "Nodes" :
                                    if ( templateNode.ChildNodes.Count > 0 )
                                    {
                                        foreach ( XmlNode childNode in templateNode.ChildNodes.OfType<XmlElement>() )
                                        {
                                            AceNodeType newChildNode = new AceNodeType( childNode ) ;
                                            // A repeated type name, compared ignoring case, throws
                                            // on Add.
                                            this.NodeList.Add( newChildNode.TypeName, newChildNode );
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            xml = null;

        }


        /// <summary>
        /// Writes a declaration and a Template root holding the Name, Version and RootNode
        /// attributes, the default properties, then one Node element per entry in NodeList in
        /// dictionary enumeration order. This gives the two top-level nodes that ParseFromXml
        /// requires.
        /// </summary>
        public void SaveToXml( string xmlFileName )
        {
            XmlDocument xml = new XmlDocument();

            XmlNode docNode = xml.CreateXmlDeclaration( "1.0", "UTF-8", null );
            xml.AppendChild( docNode );

            XmlElement templateElement = xml.CreateElement( "Template" );

            templateElement.SetAttribute( "Name", this.Name );
            templateElement.SetAttribute( "Version", this.Version.ToString() );
            templateElement.SetAttribute( "RootNode", this.RootNodeType );

            xml.AppendChild( templateElement );

            // Written before Nodes so the default properties come first in the Template element.
            this.DefaultProperties.SaveToXml( xml, templateElement );

            if ( this.NodeList != null && this.NodeList.Count > 0 )
            {
                XmlElement nodesElement = xml.CreateElement( "Nodes" );

                foreach ( KeyValuePair<string, AceNodeType> kvp in this.NodeList )
                {
                    kvp.Value.SaveToXml( xml, nodesElement );
                }

                templateElement.AppendChild( nodesElement );
            }

            string outputFile;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            using ( StringWriter sw = new StringWriter() )
            {
                using ( XmlWriter xw = XmlWriter.Create( sw, settings ) )
                {
                    xml.WriteTo( xw );
                    xw.Flush();
                    // The document is serialized to a string first, with indentation, so the
                    // file's encoding is chosen only by the WriteAllText call.
                    outputFile = sw.GetStringBuilder().ToString();
                }
            }

            // Actually write the file

            File.WriteAllText( xmlFileName, outputFile, Encoding.UTF8 );   // <----  Adds the preamble !!!!

            xml = null;
        }


        /// <summary>
        /// Replaces the first run of substitutionCharacter with insertionString fitted to the run's
        /// exact length, so the result always has the same length as fileSpec. Later runs of the
        /// same character are left alone, and a spec without the character is returned unchanged.
        /// </summary>
        private string FileSpecSubstitution( string fileSpec, char substitutionCharacter, string insertionString )
        {
            string fileNameResult = fileSpec;

            int idx = fileSpec.IndexOf( substitutionCharacter );
            if ( idx < 0 )
            {
                fileNameResult = fileSpec;
            }
            else
            {
                int charactersToReplace = 0;
                char[] fileSpecChars = fileSpec.ToCharArray();

                // Counts the characters in the run, for example 3 for "###" in "N###.CFG".
                for ( int i = idx; i < fileSpec.Length; i++ )
                {
                    if ( fileSpecChars[i] != substitutionCharacter )
                    {
                        break;
                    }
                    charactersToReplace++;
                }

                if ( charactersToReplace != insertionString.Length )
                {
                    if ( charactersToReplace > insertionString.Length )
                    {
                        // Shorter numbers are zero-padded on the left: "7" into a three-character
                        // run becomes "007".
                        insertionString = insertionString.PadLeft( charactersToReplace, '0' );
                    }
                    else
                    {
                        // Longer strings keep their rightmost characters: "1234" into a
                        // two-character run becomes "34".
                        insertionString = insertionString.Substring( insertionString.Length - charactersToReplace );
                    }
                }

                char[] insertionChars = insertionString.ToCharArray();
                int j = 0;
                while ( charactersToReplace-->0)
                {
                    // Overwrites the run in place, starting at its first character and moving
                    // forward.
                    fileSpecChars[idx++] = insertionChars[j++];
                }

                fileNameResult = new string( fileSpecChars );
            }

            return ( fileNameResult );   // ---------->
        }
    }
}
