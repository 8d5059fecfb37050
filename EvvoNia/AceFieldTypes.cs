using System;

namespace EvvoNia
{
    /// <summary>
    /// Provides a class definition for a field in a node on the ACE tree.
    /// When combined together, these basic data types make up an ACE object
    /// </summary>
    public enum AceFieldTypes : int
    {
        /// <summary>
        /// Only BOOL8 has an explicit value and the rest number on in order, so UINT16 is 10,
        /// UINT16LIST 15 and COMMENT 18. Inserting or reordering members shifts every later value.
        /// </summary>
        BOOL8 = 0,                      // 8-Bit Boolean
        FLAG8 ,                         // 8-Bit Flag/Boolean mask combination (Output as a BOOL8)
        UBYTE ,                         // 8-Bit unsigned
        UCHAR ,                         // 8-Bit unsigned
        UINT8 ,                         // 8-Bit unsigned
        SBYTE ,                         // 8-Bit signed
        SINT8 ,                         // 8-Bit signed
        BOOL16,                         // 16-Bit Boolean
        FLAG16,                         // 16-Bit Flag/Boolean mask combination (Output as a BOOL16)
        SINT16,                         // 16-Bit signed
        UINT16,                         // 16-Bit unsigned
        SINT32,                         // 32-Bit signed
        UINT32,                         // 32-Bit unsigned
        STRING,                         // Variable sized text string
        IPADDRESS,                      // 4 8-bit fields represent an IP
        /// <summary>
        /// The legacy parser turns this type into a table of UINT16 fields and ignores any option
        /// list.
        /// </summary>
        UINT16LIST,                     // When compiled, a 16-Bit unsigned field is inserted, followed a list of unsigned 16-bit fields
        TABLE,                          // Aggregate of other field types, their contents are dumped consecutively
        RAWTABLE,                       // Leaf node with nothing beneath it (reserved for future, currently not used)
        COMMENT,                        // NO DATA, used to comment fields within the tree
    }
}
