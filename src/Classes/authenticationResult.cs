/// <summary>
/// Summary description for authenticationResult
/// </summary>
/// 

[System.Serializable]
public class authenticationResult
{
  public int ErrorCode { get; set; }
  public string ErrorMessage { get; set; }
  public string nombre { get; set; }
  public int idLogin { get; set; }
  public int idEntidad { get; set; }
  public int idMedico { get; set; }
  /// <summary>
  /// If not set, the ids default to 0 and isSupervisor to false, the same values a real 0 id or a
  /// non-supervisor would give.
  /// </summary>
  public bool isSupervisor { get; set; }
}
