/// <summary>
/// Summary description for dropDownItem
/// </summary>
/// 

[System.Serializable]
public class dropDownItem
{
    /// <summary>
    /// Same shape as busqueda, and codigo and descripcion may be null.
    /// </summary>
    public int id { get; set; }
    public string codigo { get; set; }
    public string descripcion { get; set; }
}
