/// <summary>
/// Summary description for insertedResult
/// </summary>
/// 
[System.Serializable]
public class insertedResult
{
  public int ErrorCode { get; set; }
  public string ErrorMessage { get; set; }
  /// <summary>
  /// id stays 0 when it is never set, the same as any unset int.
  /// </summary>
  public int id { get; set; }
}
