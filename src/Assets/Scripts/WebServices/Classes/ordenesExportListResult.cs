using System.Collections.Generic;

/// <summary>
/// Summary description for ordenesExportListResult
/// </summary>
/// 
[System.Serializable]
public class ordenesExportListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// This is declared as a plain List&lt;ordenExport&gt;, and there is no dedicated list type for
    /// it.
    /// </summary>
    public List<ordenExport> ordenes { get; set; }
}
