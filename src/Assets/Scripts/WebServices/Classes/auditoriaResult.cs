/// <summary>
/// Summary description for auditoriaResult
/// </summary>
/// 
[System.Serializable]
public class auditoriaResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// items stays null until it is assigned, independent of ErrorCode.
    /// </summary>
    public auditoriasList items { get; set; }
}
