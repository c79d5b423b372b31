using System.Collections.Generic;

/// <summary>
/// Summary description for detalleExportacionesObrasSocialesList
/// </summary>
/// 
[System.Serializable]
public class detalleExportacionesObrasSocialesList : List<detalleExportacionObraSocial>
{
    /// <summary>
    /// Adds nothing to List&lt;detalleExportacionObraSocial&gt;, and a new instance starts empty.
    /// </summary>
    public detalleExportacionesObrasSocialesList()
    {
    }
}
