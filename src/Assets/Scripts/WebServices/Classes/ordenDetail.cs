/// <summary>
/// Summary description for ordenDetail
/// </summary>
/// 

[System.Serializable]
public class ordenDetail
{
    public int nroItem { get; set; }
    public int idPrestacion { get; set; }

    public int cantidad { get; set; }
    /// <summary>
    /// A float keeps about seven significant digits, so 1234567.89 is stored as 1234567.875.
    /// </summary>
    public float arancel { get; set; }
}
