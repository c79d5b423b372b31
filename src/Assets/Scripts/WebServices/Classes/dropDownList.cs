using System.Collections.Generic;
/// <summary>
/// Summary description for dropDownList
/// </summary>
/// 
[System.Serializable]
public class dropDownList : List<dropDownItem>
{
    /// <summary>
    /// Adds nothing to List&lt;dropDownItem&gt;, and a new instance starts empty.
    /// </summary>
    public dropDownList()
    {
    }
}
