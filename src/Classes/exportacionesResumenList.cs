using System.Collections.Generic;

/// <summary>
/// Summary description for exportacionesResumenList
/// </summary>
/// 

[System.Serializable]
public class exportacionesResumenList : List<exportacionResumen>
{
	/// <summary>
	/// Adds nothing to List&lt;exportacionResumen&gt;, and a new instance starts empty.
	/// </summary>
	public exportacionesResumenList()
	{
	}
}
