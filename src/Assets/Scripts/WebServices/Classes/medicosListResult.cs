/// <summary>
/// Summary description for medicosListResult
/// </summary>
/// 

[System.Serializable]
public class medicosListResult
{
  public int ErrorCode { get; set; }
  public string ErrorMessage { get; set; }
  /// <summary>
  /// medicos stays null, not empty, when it is never assigned.
  /// </summary>
  public medicosList medicos { get; set; }
}
