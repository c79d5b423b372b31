/// <summary>
/// Summary description for obraSocialResult
/// </summary>
/// 
[System.Serializable]
public class obraSocialResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// obraSocial stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public obraSocial obraSocial { get; set; }
}
