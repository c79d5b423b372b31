/// <summary>
/// Summary description for prestacionResult
/// </summary>
/// 
[System.Serializable]
public class prestacionResult
{

    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public prestacion prestacion { get; set; }
}
