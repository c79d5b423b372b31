/// <summary>
/// Summary description for ordenResult
/// </summary>
/// 

using System;

[System.Serializable]
public class ordenResult
{
    /// <summary>
    /// The error fields share the object with the order data, so one instance is both a status and
    /// an order record; ordenesListResult returns a list of these.
    /// </summary>
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public int id { get; set; }
    public entidad entidad { get; set; }
    public afiliado afiliado { get; set; }
    public medico medicoPrescriptor { get; set; }
    public medico medicoEfector { get; set; }
    public tipoTransaccion tipoTransaccion { get; set; }
    public estadoTransaccion estadoTransaccion { get; set; }
    public string mensajeSistema { get; set; }
    public string nroPreautorizacion { get; set; }
    public string nroAutorizacionInterno { get; set; }
    public string nroAutorizacionObraSocial { get; set; }
    public string codigoBarras { get; set; }
    public string pathArchivoScaneadoFrente { get; set; }
    public string pathArchivoScaneadoDorso { get; set; }
    public bool exportada { get; set; }
    /// <summary>
    /// Nullable char here, while ordenExport and prestacion use a bool named gravado.
    /// </summary>
    public char? gravada { get; set; }
    /// <summary>
    /// Each item is an ordenResultItem with a full prestacion, not the idPrestacion used by orden's
    /// ordenDetail.
    /// </summary>
    public ordenResultItemList ordenDetail { get; set; }
    /// <summary>
    /// fecha and hora are public fields, not properties like the rest.
    /// </summary>
    public string fecha;
    public string hora;
    public bool desdeApi { get; set; }
}
