using System.Collections.Generic;

/// <summary>
/// Summary description for estadoTransaccionesList
/// </summary>
/// 
[System.Serializable]
public class estadoTransaccionesList : List<estadoTransaccion>
{
	/// <summary>
	/// Adds nothing to List&lt;estadoTransaccion&gt;, and a new instance starts empty.
	/// </summary>
	public estadoTransaccionesList()
	{
	}
}
