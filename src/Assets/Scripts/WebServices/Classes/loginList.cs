using System.Collections.Generic;

/// <summary>
/// Summary description for loginList
/// </summary>
/// 

[System.Serializable]
public class loginList : List<login>
{
	/// <summary>
	/// Adds nothing to List&lt;login&gt;, and a new instance starts empty.
	/// </summary>
	public loginList()
	{
	}
}
