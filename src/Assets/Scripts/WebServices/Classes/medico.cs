/// <summary>
/// Summary description for medico
/// </summary>
/// 
[System.Serializable]
public class medico
{
    public int id { get; set; }
    public string nombre { get; set; }
    public string apellido { get; set; }
    public string numeroMatricula { get; set; }
    public especialidad especialidad { get; set; }
    /// <summary>
    /// Sets only id; nombre, apellido, numeroMatricula and especialidad keep their defaults, and
    /// the parameterless constructor leaves id at 0.
    /// </summary>
    public medico(int idMedico)
    {
        id = idMedico;
    }
    public medico() { }
}
