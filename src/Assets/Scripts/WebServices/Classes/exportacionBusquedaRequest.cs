/// <summary>
/// Summary description for exportacionBusquedaRequest
/// </summary>
/// 

[System.Serializable]
public class exportacionBusquedaRequest
{
  /// <summary>
  /// Both dates are strings, and nothing here checks that fechaDesde precedes fechaHasta.
  /// </summary>
  public string fechaDesde { get; set; }
  public string fechaHasta { get; set; }
}
