/// <summary>
/// Summary description for obraSocial
/// </summary>
/// 
[System.Serializable]
public class obraSocial
{
    public int id { get; set; }
    public string nombre { get; set; }
    public char? gravada { get; set; }
    public string codigoObraSocial { get; set; }
    /// <summary>
    /// Sets only id; the strings stay null, and gravada, a nullable char, stays null until
    /// assigned.
    /// </summary>
    public obraSocial(int idObraSocial)
    {
        id = idObraSocial;
    }
    public obraSocial() { }
}
