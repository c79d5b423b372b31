/// <summary>
/// Summary description for detalleExportacion
/// </summary>
/// 
[System.Serializable]
public class detalleExportacion
{
    public int id { get; set; }
    int idExportacion { get; set; }
    int idTransaccion { get; set; }
}
