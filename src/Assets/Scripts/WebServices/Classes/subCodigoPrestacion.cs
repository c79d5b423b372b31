/// <summary>
/// Summary description for subCodigoPrestacion
/// </summary>
/// 
[System.Serializable]
public class subCodigoPrestacion
{
    /// <summary>
    /// The field names carry the type name, unlike dropDownItem's codigo and descripcion.
    /// </summary>
    public int id { get; set; }
    public string codigoSubCodigoPrestacion { get; set; }
    public string descripcionSubCodigoPrestacion { get; set; }
}
