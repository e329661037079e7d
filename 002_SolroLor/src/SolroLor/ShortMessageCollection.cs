namespace SolroLor
{
    using System.Collections.Generic;

    /// <summary>
    /// Named list type for ShortMessage items; it adds no members of its own.
    /// </summary>
    public class ShortMessageCollection : List<ShortMessage>
    {
    }
}
