/// <summary>
/// Summary description for estadoTransaccionesListResult
/// </summary>
/// 
[System.Serializable]
public class estadoTransaccionesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// estadoTransacciones stays null, not empty, when it is never assigned.
    /// </summary>
    public estadoTransaccionesList estadoTransacciones { get; set; }
}
