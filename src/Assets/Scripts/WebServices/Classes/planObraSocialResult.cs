/// <summary>
/// Summary description for planObraSocialResult
/// </summary>
/// 
[System.Serializable]
public class planObraSocialResult
{

    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// planObraSocial stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public planObraSocial planObraSocial { get; set; }

}
