/// <summary>
/// Summary description for entidadResult
/// </summary>
/// 
[System.Serializable]
public class entidadResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// entidad stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public entidad entidad { get; set; }
}
