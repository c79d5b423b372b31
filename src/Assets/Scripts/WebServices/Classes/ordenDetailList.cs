using System.Collections.Generic;

[System.Serializable]
/// <summary>
/// Summary description for ordenDetailList
/// </summary>
/// 
public class ordenDetailList : List<ordenDetail>
{
    /// <summary>
    /// Adds nothing to List&lt;ordenDetail&gt;, and a new instance starts empty.
    /// </summary>
    public ordenDetailList()
    {
    }
}
