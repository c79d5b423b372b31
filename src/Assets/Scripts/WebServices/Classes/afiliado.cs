/// <summary>
/// Summary description for afiliado
/// </summary>
/// 
[System.Serializable]
public class afiliado
{
    public int id { get; set; }
    public string nombre { get; set; }
    public string apellido { get; set; }
    public string direccion { get; set; }
    public string codigoPostal { get; set; }
    public string ciudad { get; set; }
    /// <summary>
    /// Holds a full provincia object rather than an id, so the province's code and description come
    /// along with the affiliate.
    /// </summary>
    public provincia provincia  { get; set; }
    public string telefono { get; set; }
    public string email { get; set; }
    public string cuil { get; set; }
    /// <summary>
    /// Kept as a string, like the vigencia dates below; nothing in this type parses or checks its
    /// format.
    /// </summary>
    public string fechaNacimiento { get; set; }
    /// <summary>
    /// Nullable char, so null means no value is set rather than any letter.
    /// </summary>
    public char? sexo { get; set; }
    /// <summary>
    /// Points to another afiliado of this same type; null when no titular is set.
    /// </summary>
    public afiliado titular { get; set; }
    public tipoDocumento tipoDocumento { get; set; }
    public string numeroDocumento { get; set; }

    public bool activo { get; set; }
    public obraSocial obraSocial { get; set; }
    public planObraSocial planObraSocial { get; set; }

    public string vigenciaDesde { get; set; }
    public string vigenciaHasta { get; set; }

    public string credencial { get; set; }

    public string csc { get; set; }

    public string nroOrden { get; set; }

    public afiliado()
    {
    }
}
