/// <summary>
/// Summary description for detalleExportacion
/// </summary>
/// 
[System.Serializable]
public class detalleExportacion
{
    /// <summary>
    /// Links an exportacion to a transaccion by id only, with no nested objects.
    /// </summary>
    public int id { get; set; }
    public int idExportacion { get; set; }
    public int idTransaccion { get; set; }
}
