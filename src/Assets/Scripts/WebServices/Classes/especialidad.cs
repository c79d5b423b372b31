/// <summary>
/// Summary description for especialidad
/// </summary>
/// 
[System.Serializable]
public class especialidad
{
    /// <summary>
    /// The field names repeat the type name, so they do not match dropDownItem's codigo and
    /// descripcion.
    /// </summary>
    public int id { get; set; }
    public string codigoEspecialidad { get; set; }
    public string descripcionEspecialidad { get; set; }
}
