/// <summary>
/// Summary description for especialidadesListResult
/// </summary>
/// 
[System.Serializable]
public class especialidadesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// especialidades stays null, not empty, when it is never assigned.
    /// </summary>
    public especialidadesList especialidades { get; set; }
}
