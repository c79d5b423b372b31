/// <summary>
/// Summary description for prestacionesListResult
/// </summary>
/// 
[System.Serializable]
public class prestacionesListResult
{
  public int ErrorCode { get; set; }
  public string ErrorMessage { get; set; }
  public prestacionesList prestaciones { get; set; }
}
