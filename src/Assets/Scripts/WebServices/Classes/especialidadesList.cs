using System.Collections.Generic;

/// <summary>
/// Summary description for especialidadesList
/// </summary>
/// 
[System.Serializable]
public class especialidadesList : List<especialidad>
{
	/// <summary>
	/// Adds nothing to List&lt;especialidad&gt;, and a new instance starts empty.
	/// </summary>
	public especialidadesList()
	{
	}
}
