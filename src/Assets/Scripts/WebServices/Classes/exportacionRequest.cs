/// <summary>
/// Summary description for exportacionRequest
/// </summary>
/// 
[System.Serializable]
public class exportacionRequest
{
    /// <summary>
    /// Same shape as exportacion but without fechaHora, ordenDesde and ordenHasta, so a request
    /// built from this type cannot carry those values.
    /// </summary>
    public int id { get; set; }
    public string fechaDesde { get; set; }
    public string fechaHasta { get; set; }
    public login login { get; set; }
    public estadoTransaccion estadoTransaccion { get; set; }
    public entidad entidad { get; set; }
    public medico medicoEfector { get; set; }
    public obraSocial obraSocial { get; set; }
    public int cantidadOrdenes { get; set; }
}
