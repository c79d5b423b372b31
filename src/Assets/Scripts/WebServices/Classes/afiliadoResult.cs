/// <summary>
/// Summary description for afiliadoResult
/// </summary>
/// 
[System.Serializable]
public class afiliadoResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// afiliado is a reference and stays null unless the response fills it, whatever ErrorCode
    /// holds.
    /// </summary>
    public afiliado afiliado { get; set; }
    
    public afiliadoResult()
    {
    }
}
