/*
 * An order as submitted, with the entity and both physicians referenced by int ids, the affiliate
 * as a full afiliado object, and its item lines in ordenDetail, which is a field where all other
 * members are properties.
 */
using System;

/// <summary>
/// Summary description for orden
/// </summary>
/// 
[System.Serializable]
public class orden
{
    public int id { get; set; }

    public int idEntidad { get; set; }

    public int idMedicoPrescriptor { get; set; }

    public int idMedicoEfector { get; set; }

    public afiliado afiliado { get; set; }

    public int idTipoTransaccion { get; set; }

    public int idEstado { get; set; }

    public int idTipoOrden { get; set; }

    public string nroPreautorizacion { get; set; }

    public bool exportada { get; set; }

    public char? gravada { get; set; }
    public string revisarObservaciones { get; set; }
    public ordenDetailList ordenDetail;
}
