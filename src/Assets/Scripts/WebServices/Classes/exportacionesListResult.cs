/// <summary>
/// Summary description for exportacionesListResult
/// </summary>
/// 
[System.Serializable]
public class exportacionesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// exportaciones stays null, not empty, when it is never assigned.
    /// </summary>
    public exportacionesList exportaciones { get; set; }
}
