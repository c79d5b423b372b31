using System.Collections.Generic;

/// <summary>
/// Summary description for ordenResultItemList
/// </summary>
/// 

[System.Serializable]
public class ordenResultItemList : List<ordenResultItem>
{
	/// <summary>
	/// Adds nothing to List&lt;ordenResultItem&gt;, and a new instance starts empty.
	/// </summary>
	public ordenResultItemList()
	{
	}
}
