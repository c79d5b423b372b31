using System.Collections.Generic;

/// <summary>
/// Summary description for provinciasList
/// </summary>
/// 
[System.Serializable]
public class provinciasList : List<provincia>
	
{
	/// <summary>
	/// Adds nothing to List&lt;provincia&gt;, and a new instance starts empty.
	/// </summary>
	public provinciasList()
	{
	}
}
