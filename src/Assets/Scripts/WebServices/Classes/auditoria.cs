/// <summary>
/// Summary description for auditoria
/// </summary>
/// 

using System;

[System.Serializable]
public class auditoria
{
    /// <summary>
    /// Holds bare ids, while auditoriaItem carries login and estadoTransaccion objects instead.
    /// </summary>
    public int idLogin { get; set; }
    public int idTransaccion { get; set; }
    public int idEstadoTransaccion { get; set; }
}
