/// <summary>
/// Summary description for obraSocialMedicoResult
/// </summary>
/// 
[System.Serializable]
public class obraSocialMedicoResult
{

    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// obraSocialMedico stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public obraSocialMedico obraSocialMedico { get; set; }
}
