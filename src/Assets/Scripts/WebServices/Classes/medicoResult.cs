/// <summary>
/// Summary description for medicoResult
/// </summary>
/// 
[System.Serializable]
public class medicoResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// medico stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public medico medico { get; set; }
}
