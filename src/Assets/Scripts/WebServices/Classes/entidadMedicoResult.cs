/// <summary>
/// Summary description for entidadMedicoResult
/// </summary>
/// 
[System.Serializable]
public class entidadMedicoResult
{

    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// entidadMedico stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public entidadMedico entidadMedico { get; set; }
}
