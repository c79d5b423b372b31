using System;
using System.Collections.Generic;

/// <summary>
/// Summary description for ordenesListResult
/// </summary>
/// 
[System.Serializable]
public class ordenesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// It is typed as List&lt;ordenResult&gt;, so an ordenesList instance can also be assigned.
    /// </summary>
    public List<ordenResult> ordenes { get; set; }
}
