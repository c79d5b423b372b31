/// <summary>
/// Summary description for provinciasListResult
/// </summary>
/// 
[System.Serializable]
public class provinciasListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// provincias stays null, not empty, when it is never assigned.
    /// </summary>
    public provinciasList provincias { get; set; }
}
