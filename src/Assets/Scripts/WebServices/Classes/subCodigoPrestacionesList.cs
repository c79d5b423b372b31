using System.Collections.Generic;

/// <summary>
/// Summary description for subCodigoPrestacionesList
/// </summary>
/// 
[System.Serializable]
public class subCodigoPrestacionesList : List<subCodigoPrestacion>
{
	/// <summary>
	/// Adds nothing to List&lt;subCodigoPrestacion&gt;, and a new instance starts empty.
	/// </summary>
	public subCodigoPrestacionesList()
	{
	}
}
