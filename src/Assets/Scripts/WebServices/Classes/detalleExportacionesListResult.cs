/// <summary>
/// Summary description for detalleExportacionesListResult
/// </summary>
/// 
[System.Serializable]
public class detalleExportacionesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// The list stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public detalleExportacionesList detalleExportaciones { get; set; }
}
