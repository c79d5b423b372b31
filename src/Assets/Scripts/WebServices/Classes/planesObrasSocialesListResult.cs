/// <summary>
/// Summary description for planesObrasSocialesListResult
/// </summary>
/// 
[System.Serializable]
public class planesObrasSocialesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// planesObrasSociales stays null, not empty, when it is never assigned.
    /// </summary>
    public planesObrasSocialesList planesObrasSociales { get; set; }
}
