/// <summary>
/// Summary description for exportacionResumen
/// </summary>
/// 

[System.Serializable]
public class exportacionResumen
{
	/// <summary>
	/// Pairs one obraSocial with a count, and cantidad defaults to 0.
	/// </summary>
	public obraSocial obraSocial { get; set; }
 	public int cantidad { get; set; }
}
