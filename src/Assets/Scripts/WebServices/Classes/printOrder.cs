/*
 * A flat set of ready-to-print strings for one order ticket. It starts with header data (barcode,
 * date and time, provider, affiliate, plan, physicians and authorization numbers), then holds up
 * to nine practice slots, then total and gravada. Every value, amounts and quantities included, is
 * already a string, so numbers must be formatted before they are set here. Unlike the other types,
 * this one has no Serializable attribute.
 */
using LCPrinter;

/// <summary>
/// Plain class with only auto-properties, so every value starts as null until it is set.
/// </summary>
public class printOrder
{
    public string codigoBarras { get; set; }
    public string fechaYHora { get; set; }
    public string prestador { get; set; }
    public string afiliado { get; set; }
    public string obraSocialYPlan { get; set; }
    public string credencial { get; set; }
    public string nroDocumento { get; set; }
    public string medicoPrescriptor { get; set; }
    public string medicoEfector { get; set; }
    public string nroPreautorizacion { get; set; }
    public string nroAutorizacionOS { get; set; }
    public string nroAutorizacion { get; set; }
    /// <summary>
    /// Slot n of the ticket is the four properties ending in n (codigo, descripcion, cantidad,
    /// arancel); an order with more than nine items has no slot for the tenth.
    /// </summary>
    public string codigoPrestacion1 { get; set; }
    public string codigoPrestacion2 { get; set; }
    public string codigoPrestacion3 { get; set; }
    public string codigoPrestacion4 { get; set; }
    public string codigoPrestacion5 { get; set; }
    public string codigoPrestacion6 { get; set; }
    public string codigoPrestacion7 { get; set; }
    public string codigoPrestacion8 { get; set; }
    public string codigoPrestacion9 { get; set; }
    public string descripcionPrestacion1 { get; set; }
    public string descripcionPrestacion2 { get; set; }
    public string descripcionPrestacion3 { get; set; }
    public string descripcionPrestacion4 { get; set; }
    public string descripcionPrestacion5 { get; set; }
    public string descripcionPrestacion6 { get; set; }
    public string descripcionPrestacion7 { get; set; }
    public string descripcionPrestacion8 { get; set; }
    public string descripcionPrestacion9 { get; set; }
    public string cantidadPrestacion1 { get; set; }
    public string cantidadPrestacion2 { get; set; }
    public string cantidadPrestacion3 { get; set; }
    public string cantidadPrestacion4 { get; set; }
    public string cantidadPrestacion5 { get; set; }
    public string cantidadPrestacion6 { get; set; }
    public string cantidadPrestacion7 { get; set; }
    public string cantidadPrestacion8 { get; set; }
    public string cantidadPrestacion9 { get; set; }
    /// <summary>
    /// The arancel values for each slot are text, so any sum into total must be done on the numbers
    /// before they become strings.
    /// </summary>
    public string arancelPrestacion1 { get; set; }
    public string arancelPrestacion2 { get; set; }
    public string arancelPrestacion3 { get; set; }
    public string arancelPrestacion4 { get; set; }
    public string arancelPrestacion5 { get; set; }
    public string arancelPrestacion6 { get; set; }
    public string arancelPrestacion7 { get; set; }
    public string arancelPrestacion8 { get; set; }
    public string arancelPrestacion9 { get; set; }
    /// <summary>
    /// gravada is text here, while orden and ordenResult keep it as a nullable char.
    /// </summary>
    public string total { get; set; }
    public string gravada { get; set; }

}
