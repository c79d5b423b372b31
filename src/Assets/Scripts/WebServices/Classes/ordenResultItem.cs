/// <summary>
/// Summary description for ordenResultItem
/// </summary>
/// 
[System.Serializable]
public class ordenResultItem
{
  public int nroItem { get; set; }
  public prestacion prestacion { get; set; }
  public int cantidad { get; set; }
  public float arancel { get; set; }
  /// <summary>
  /// Each item has its own state and message, separate from the estadoTransaccion and
  /// mensajeSistema of the enclosing ordenResult.
  /// </summary>
  public estadoTransaccion estadoTransaccion { get; set; }
  public string mensajeSistema { get; set; }
}
