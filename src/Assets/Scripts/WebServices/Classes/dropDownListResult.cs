/// <summary>
/// Summary description for dropDownListResult
/// </summary>
/// 
[System.Serializable]
public class dropDownListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// opciones stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public dropDownList opciones { get; set; }
}
