/// <summary>
/// Summary description for entidadMedico
/// </summary>
/// 
[System.Serializable]
public class entidadMedico
{
    /// <summary>
    /// id is separate from the ids held inside entidad and medico.
    /// </summary>
    public int id { get; set; }
    public entidad entidad { get; set; }
    public medico medico { get; set; }
}
