/// <summary>
/// Summary description for especialidadResult
/// </summary>
/// 
[System.Serializable]
public class especialidadResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// especialidad stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public especialidad especialidad { get; set; }
}
