/// <summary>
/// Summary description for detalleExportacionRequest
/// </summary>
/// 
[System.Serializable]
public class detalleExportacionRequest
{
    /// <summary>
    /// Same fields as detalleExportacion, and the ints default to 0 when unset.
    /// </summary>
    public int id { get; set; }
    public int idExportacion { get; set; }
    public int idTransaccion { get; set; }
}
