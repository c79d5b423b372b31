using System.Collections.Generic;

/// <summary>
/// Summary description for prestacionesList
/// </summary>
/// 
[System.Serializable]
public class prestacionesList : List<prestacion>
{
	public prestacionesList()
	{
	}
}
