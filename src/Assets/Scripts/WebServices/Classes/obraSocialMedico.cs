/// <summary>
/// Summary description for obraSocialMedico
/// </summary>
/// 
[System.Serializable]
public class obraSocialMedico
{
    public int id { get; set; }
    /// <summary>
    /// Links obraSocial, planObraSocial and medico, and any of the three may be null.
    /// </summary>
    public obraSocial obraSocial { get; set; }
    public planObraSocial planObraSocial { get; set; }
    public medico medico { get; set; }
}
