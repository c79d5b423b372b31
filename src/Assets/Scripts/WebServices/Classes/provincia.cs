/// <summary>
/// Summary description for provincia
/// </summary>
/// 
[System.Serializable]
public class provincia
{
    /// <summary>
    /// The field names carry the type name, unlike dropDownItem's codigo and descripcion.
    /// </summary>
    public int id { get; set; }
    public string codigoProvincia {get; set; }
    public string descripcionProvincia { get; set; }
}
