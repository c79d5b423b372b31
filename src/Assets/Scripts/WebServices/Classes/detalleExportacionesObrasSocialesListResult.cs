/// <summary>
/// Summary description for detalleExportacionesObrasSocialesListResult
/// </summary>
/// 

[System.Serializable]
public class detalleExportacionesObrasSocialesListResult
{
    /// <summary>
    /// The error fields sit beside the list on one object, as in the other result types, so both
    /// come back together.
    /// </summary>
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public detalleExportacionesObrasSocialesList detalleExportacionesObrasSociales { get; set; }
}
