using System.Collections.Generic;

/// <summary>
/// Summary description for planesObrasSocialesList
/// </summary>
/// 
[System.Serializable]
public class planesObrasSocialesList : List<planObraSocial>
{
    /// <summary>
    /// Adds nothing to List&lt;planObraSocial&gt;, and a new instance starts empty.
    /// </summary>
    public planesObrasSocialesList()
    {
    }
}
