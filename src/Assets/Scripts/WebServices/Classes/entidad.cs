/// <summary>
/// Summary description for entidad
/// </summary>
/// 
[System.Serializable]
public class entidad
{
    /// <summary>
    /// A plain identifier with no range check; 0 when the parameterless constructor is used.
    /// </summary>
    public int id { get; set; }
    public string razonSocial { get; set; }
    public string cuit { get; set; }
    public string codigoEntidad { get; set; }
    /// <summary>
    /// Sets only id, leaving razonSocial, cuit and codigoEntidad null until assigned.
    /// </summary>
    public entidad(int idEntidad)
    {
        id = idEntidad;
    }
    public entidad() { }
}
