/// <summary>
/// Summary description for loginResult
/// </summary>
/// 
[System.Serializable]
public class loginResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// login stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public login login { get; set; }
}
