/// <summary>
/// A flattened order row for export, with ErrorCode and ErrorMessage on the same object as the
/// order data. A single codigoPrestacion, cantidad and arancel take the place of ordenResult's item
/// list, so each instance carries one practice line together with its coseguro and incremento
/// percentages. fecha and hora are public fields, while every other member is a property.
/// </summary>
[System.Serializable]
public class ordenExport
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public int id { get; set; }
    public entidad entidad { get; set; }
    public afiliado afiliado { get; set; }
    public medico medicoPrescriptor { get; set; }
    public medico medicoEfector { get; set; }
    public tipoTransaccion tipoTransaccion { get; set; }
    public estadoTransaccion estadoTransaccion { get; set; }
    public tipoOrden tipoOrden { get; set; }
    public obraSocial obraSocial { get; set; }
    public string mensajeSistema { get; set; }
    public string nroPreautorizacion { get; set; }
    public string nroAutorizacionInterno { get; set; }
    public string nroAutorizacionObraSocial { get; set; }
    public string codigoBarras { get; set; }
    public string pathArchivoScaneadoFrente { get; set; }
    public string pathArchivoScaneadoDorso { get; set; }
    public string fecha;
    public string hora;
    public string codigoPrestacion { get; set; }
    public int cantidad { get; set; }
    public float arancel { get; set; }
    public float porcentajeCoseguro { get; set; }
    public float porcentajeIncremento { get; set; }
    public bool gravado { get; set; }
}
