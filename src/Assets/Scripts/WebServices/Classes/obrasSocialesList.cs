using System.Collections.Generic;

/// <summary>
/// Summary description for obrasSocialesList
/// </summary>
/// 
[System.Serializable]
public class obrasSocialesList : List<obraSocial>
{
    /// <summary>
    /// Adds nothing to List&lt;obraSocial&gt;, and a new instance starts empty.
    /// </summary>
    public obrasSocialesList()
    {
    }
}
