/// <summary>
/// Summary description for estadoTransaccion
/// </summary>
/// 
[System.Serializable]
public class estadoTransaccion
{
    public int id { get; set; }
    public string descripcionEstadoTransaccion { get; set; }
    /// <summary>
    /// Sets only id and leaves the description null; the parameterless constructor below allows
    /// creation without an id.
    /// </summary>
    public estadoTransaccion(int idEstadoTransaccion)
    {
        id = idEstadoTransaccion;
    }
    public estadoTransaccion() { }
}
