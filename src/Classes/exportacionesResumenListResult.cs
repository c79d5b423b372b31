/// <summary>
/// Summary description for exportacionesResumenListResult
/// </summary>
/// 
[System.Serializable]
public class exportacionesResumenListResult
{
  public int ErrorCode { get; set; }
  public string ErrorMessage { get; set; }
  /// <summary>
  /// exportacionesResumen stays null until it is assigned, independent of ErrorCode.
  /// </summary>
  public exportacionesResumenList exportacionesResumen { get; set; }
}
