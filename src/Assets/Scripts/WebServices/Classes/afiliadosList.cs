using System.Collections.Generic;

/// <summary>
/// Summary description for afiliadosList
/// </summary>
/// 
[System.Serializable]
public class afiliadosList : List<afiliado>
{
	/// <summary>
	/// Adds nothing to List&lt;afiliado&gt;, and a new instance starts empty.
	/// </summary>
	public afiliadosList()
	{
	}    
}
