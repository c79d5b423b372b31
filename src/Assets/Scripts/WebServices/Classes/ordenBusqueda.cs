/// <summary>
/// Summary description for ordenBusqueda
/// </summary>
/// 
[System.Serializable]
public class ordenBusqueda
{

  public string fechaDesde { get; set; }
  public string fechaHasta { get; set; }
  /// <summary>
  /// The int filters default to 0 when not set, because an int has no null.
  /// </summary>
  public int idEstadoTransaccion { get; set; }
  public int idEntidad { get; set; }
  public int idMedicoEfector { get; set; }
  public int idObraSocial { get; set; }
  /// <summary>
  /// The order-number bounds are strings here, while exportacion keeps its order range as long
  /// values.
  /// </summary>
  public string nroOrdenDesde { get; set; }
  public string nroOrdenHasta { get; set; }
  public int paginaActual {get;set;}
}
