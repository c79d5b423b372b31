using System.Collections.Generic;
/// <summary>
/// Summary description for auditoriasList
/// </summary>
/// 
[System.Serializable]
public class auditoriasList : List<auditoriaItem>
{
    /// <summary>
    /// Adds nothing to List&lt;auditoriaItem&gt;, and a new instance starts empty.
    /// </summary>
    public auditoriasList()
    {
    }
}
