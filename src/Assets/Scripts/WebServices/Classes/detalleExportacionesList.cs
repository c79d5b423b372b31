using System.Collections.Generic;
/// <summary>
/// Summary description for detalleExportacionesList
/// </summary>
/// 
[System.Serializable]
public class detalleExportacionesList : List<detalleExportacion>
{
    /// <summary>
    /// Adds nothing to List&lt;detalleExportacion&gt;, and a new instance starts empty.
    /// </summary>
    public detalleExportacionesList()
    {
    }
}
