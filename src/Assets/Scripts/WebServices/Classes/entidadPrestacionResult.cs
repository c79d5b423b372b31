/// <summary>
/// Summary description for entidadPrestacionResult
/// </summary>
/// 
[System.Serializable]
public class entidadPrestacionResult
{

    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// entidadPrestacion stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public entidadPrestacion entidadPrestacion { get; set; }
}
