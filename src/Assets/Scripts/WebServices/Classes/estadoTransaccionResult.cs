/// <summary>
/// Summary description for estadoTransaccionResult
/// </summary>
/// 
[System.Serializable]
public class estadoTransaccionResult
{

    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// estadoTransaccion stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public estadoTransaccion estadoTransaccion { get; set; }
}
