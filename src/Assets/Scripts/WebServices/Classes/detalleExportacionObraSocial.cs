/// <summary>
/// Summary description for detalleExportacionObraSocial
/// </summary>
/// 
[System.Serializable]
public class detalleExportacionObraSocial
{
    public int id { get; set; }
    public int idExportacion { get; set; }
    /// <summary>
    /// Carries the full obraSocial object, while the request form sends only idObraSocial.
    /// </summary>
    public obraSocial obraSocial{ get; set; }
    public int cantidadOrdenes { get; set; }
}
