/// <summary>
/// Summary description for subCodigoPrestacionResult
/// </summary>
/// 
[System.Serializable]
public class subCodigoPrestacionResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// subCodigoPrestacion stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public subCodigoPrestacion subCodigoPrestacion { get; set; }
}
