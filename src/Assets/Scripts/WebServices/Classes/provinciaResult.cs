/// <summary>
/// Summary description for provinciaResult
/// </summary>
/// 
[System.Serializable]
public class provinciaResult
{
   
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// provincia stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public provincia provincia { get; set; }
}
