using System.Collections.Generic;

/// <summary>
/// Summary description for medicosList
/// </summary>
/// 

[System.Serializable]
public class medicosList : List<medico>
{
    /// <summary>
    /// Adds nothing to List&lt;medico&gt;, and a new instance starts empty.
    /// </summary>
    public medicosList()
    {
    }
}
