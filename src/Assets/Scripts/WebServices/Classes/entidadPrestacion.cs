/// <summary>
/// Summary description for entidadPrestacion
/// </summary>
/// 
[System.Serializable]
public class entidadPrestacion
{
    /// <summary>
    /// id is separate from the ids held inside entidad and prestacion.
    /// </summary>
    public int id { get; set; }
    public entidad entidad { get; set; }
    public prestacion prestacion { get; set; }
}
