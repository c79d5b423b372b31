/// <summary>
/// Summary description for prestacion
/// </summary>
/// 
[System.Serializable]
public class prestacion
{
  public int id { get; set; }
  public obraSocial obraSocial { get; set; }
  public planObraSocial planObraSocial { get; set; }
  public tipoPrestacion tipoPrestacion { get; set; }
  public subCodigoPrestacion subCodigoPrestacion { get; set; }
  public string codigoPrestacion { get; set; }
  public string descripcionPrestacion { get; set; }
  /// <summary>
  /// The amount and both percentages are float, so decimal values are held with binary rounding.
  /// </summary>
  public float importePrestacion { get; set; }
  public float porcentajeCoseguro { get; set; }
  public float porcentajeIncremento { get; set; }
  public bool gravado { get; set; }
  public bool activo { get; set; }
  /// <summary>
  /// Capitalised, unlike every other member, which matters wherever names are matched with case.
  /// </summary>
  public int Cantidad { get; set; }
}
