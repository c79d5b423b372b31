using System;
using System.Collections.Generic;

/// <summary>
/// Summary description for ordenesList
/// </summary>
/// 
[System.Serializable]
public class ordenesList : List<ordenResult>
{
    /// <summary>
    /// Adds nothing to List&lt;ordenResult&gt;, and a new instance starts empty.
    /// </summary>
    public ordenesList()
    {
    }
}
