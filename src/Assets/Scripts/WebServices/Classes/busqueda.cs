/// <summary>
/// Summary description for busqueda
/// </summary>
/// 

[System.Serializable]
public class busqueda
{
    /// <summary>
    /// It has the same id, codigo and descripcion shape as dropDownItem, but it is a separate type.
    /// </summary>
    public int id { get; set; }
    public string codigo { get; set; }
    public string descripcion { get; set; }
}
