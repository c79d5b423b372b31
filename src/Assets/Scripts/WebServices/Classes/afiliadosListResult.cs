/// <summary>
/// Summary description for afiliadosListResult
/// </summary>
/// 
[System.Serializable]
public class afiliadosListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// afiliados stays null, not empty, when it is never assigned.
    /// </summary>
    public afiliadosList afiliados { get; set; }

    public afiliadosListResult()
    {
    }
}
