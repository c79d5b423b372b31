using System.Collections.Generic;

/// <summary>
/// Summary description for entidadesList
/// </summary>
/// 
[System.Serializable]
public class entidadesList : List<entidad>
{
    /// <summary>
    /// Adds nothing to List&lt;entidad&gt;, and a new instance starts empty.
    /// </summary>
    public entidadesList()
    {
    }
}
