/// <summary>
/// Summary description for planObraSocial
/// </summary>
/// 
[System.Serializable]
public class planObraSocial
{
    public int id { get; set; }
    public string nombrePlan { get; set; }
}
