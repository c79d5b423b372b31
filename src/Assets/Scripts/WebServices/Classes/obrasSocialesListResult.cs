/// <summary>
/// Summary description for obrasSocialesListResult
/// </summary>
/// 
[System.Serializable]
public class obrasSocialesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// obrasSociales stays null, not empty, when it is never assigned.
    /// </summary>
    public obrasSocialesList obrasSociales { get; set; }
}
