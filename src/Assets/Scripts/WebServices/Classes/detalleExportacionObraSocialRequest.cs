/// <summary>
/// Summary description for detalleExportacionObraSocialRequest
/// </summary>
/// 
[System.Serializable]
public class detalleExportacionObraSocialRequest
{
    public int id { get; set; }
    public int idExportacion { get; set; }

    /// <summary>
    /// Refers to the obraSocial by id only, where detalleExportacionObraSocial holds the full
    /// obraSocial object.
    /// </summary>
    public int idObraSocial { get; set; }
 
    public int cantidadOrdenes { get; set; }
}
