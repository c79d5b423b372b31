using System.Collections.Generic;
/// <summary>
/// Summary description for exportacionesList
/// </summary>
/// 

[System.Serializable]
public class exportacionesList : List<exportacion>
{
	/// <summary>
	/// Adds nothing to List&lt;exportacion&gt;, and a new instance starts empty.
	/// </summary>
	public exportacionesList()
	{
	}
}
