/// <summary>
/// Summary description for loginListResult
/// </summary>
/// 
[System.Serializable]
public class loginListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// The property is named login but holds a loginList, not a single login.
    /// </summary>
    public loginList login { get; set; }
}
