namespace SolroLor
{
    using System.Collections.Generic;

    /// <summary>
    /// Named list type for SMSMessage items; it adds no members of its own.
    /// </summary>
    public class ShortMessageCollection : List<SMSMessage>
    {
    }
}
