/// <summary>
/// Summary description for entidadesListResult
/// </summary>
/// 
[System.Serializable]
public class entidadesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// entidades stays null, not empty, when it is never assigned.
    /// </summary>
    public entidadesList entidades { get; set; }
}
