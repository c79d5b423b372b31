/*
 * Plain data types that Newtonsoft.Json fills from the REST responses. Lookup kinds follow one
 * pattern: an item class with an id and its fields, a List<T> subclass for a JSON array of items,
 * and a result class that pairs ErrorCode and ErrorMessage with either one item or the list.
 * Property names are the JSON keys they bind to, so renaming one changes what gets read. Elsewhere
 * in the document, callers test ErrorCode == 0 on such results before using the payload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Same ErrorCode and ErrorMessage envelope as the other results, wrapping the
/// subCodigoPrestaciones list.
/// </summary>
[System.Serializable]
public class subCodigoPrestacionesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public subCodigoPrestacionesList subCodigoPrestaciones { get; set; }
}

// TIPO DOCUMENTO

[System.Serializable]
public class tipoDocumento
{
    public int id { get; set; }
    public string codigoTipoDocumento { get; set; }
    public string descripcionTipoDocumento { get; set; }
}

/// <summary>
/// Single-item result: it holds one tipoDocumento instead of a list.
/// </summary>
[System.Serializable]
public class tipoDocumentoResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tipoDocumento tipoDocumento { get; set; }
}

/// <summary>
/// tipoLogin carries its own isSupervisor flag, the same name that Authentication reads from its
/// login result.
/// </summary>
[System.Serializable]
public class tipoLogin
{
    public int id { get; set; }
    public string descripcionTipoLogin { get; set; }
    public bool isSupervisor { get; set; }
}

/// <summary>
/// tipoLoginList and tiposLoginList below are both lists of tipoLogin; a response uses whichever
/// its wrapper declares, under the tipoLogin key or the tiposLogin key.
/// </summary>
[System.Serializable]
public class tipoLoginList : List<tipoLogin>
{
}

[System.Serializable]
public class tipoLoginListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tipoLoginList tipoLogin { get; set; }
}

[System.Serializable]
public class tipoLoginResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tipoLogin tipoLogin { get; set; }
}

[System.Serializable]
public class tipoMatricula
{
    public int id { get; set; }
    public string codigoTipoMatricula { get; set; }
    public string descripcionTipoMatricula { get; set; }
}

[System.Serializable]
public class tipoMatriculaResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tipoMatricula tipoMatricula { get; set; }
}

[System.Serializable]
public class tipoOrden
{
    public int id { get; set; }
    public string codigoTipoOrden { get; set; }
    public string descripcionTipoOrden { get; set; }
}

[System.Serializable]
public class tipoPersona
{
    public int id { get; set; }
    public string codigoTipoPersona { get; set; }
    public string descripcionTipoPersona { get; set; }
}

[System.Serializable]
public class tipoPersonaResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tipoPersona tipoPersona { get; set; }
}

[System.Serializable]
public class tipoPrestacion
{
    public int id { get; set; }
    public string codigoTipoPrestacion { get; set; }
    public string descripcionTipoPrestacion { get; set; }
}

[System.Serializable]
public class tipoPrestacionResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tipoPrestacion tipoPrestacion { get; set; }
}

/// <summary>
/// incremento is a plain boolean read straight from the JSON.
/// </summary>
[System.Serializable]
public class tipoTransaccion
{
    public int id { get; set; }
    public string codigoTipoTransaccion { get; set; }
    public string descripcionTipoTransaccion { get; set; }
    public bool incremento { get; set; }
}

[System.Serializable]
public class tipoTransaccionResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tipoTransaccion tipoTransaccion { get; set; }
}

/// <summary>
/// Each list type derives from List&lt;T&gt;, so Newtonsoft fills it directly from a JSON array.
/// </summary>
[System.Serializable]
public class tiposDocumentosList : List<tipoDocumento>
{
}

[System.Serializable]
public class tiposDocumentosListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tiposDocumentosList tiposDocumentos { get; set; }
}

[System.Serializable]
public class tiposLoginList : List<tipoLogin>
{
}

[System.Serializable]
public class tiposLoginListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tiposLoginList tiposLogin { get; set; }
}

[System.Serializable]
public class tiposMatriculasList : List<tipoMatricula>
{
}

[System.Serializable]
public class tiposMatriculasListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tiposMatriculasList tiposMatriculas { get; set; }
}

[System.Serializable]
public class tiposOrdenesList : List<tipoOrden>
{
}

[System.Serializable]
public class tiposOrdenesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tiposOrdenesList tiposOrdenes { get; set; }
}

[System.Serializable]
public class tiposPersonasList : List<tipoPersona>
{
}

[System.Serializable]
public class tiposPersonasListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tiposPersonasList tiposPersonas { get; set; }
}

[System.Serializable]
public class tiposPrestacionesList : List<tipoPrestacion>
{
}

[System.Serializable]
public class tiposPrestacionesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tiposPrestacionesList tiposPrestaciones { get; set; }
}

[System.Serializable]
public class tiposTransaccionesList : List<tipoTransaccion>
{
}

[System.Serializable]
public class tiposTransaccionesListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public tiposTransaccionesList tiposTransacciones { get; set; }
}

/// <summary>
/// nroAutorizacionInterno is a long here, while the document and scan paths are kept as strings.
/// </summary>
[System.Serializable]
public class transaccionDocumento
{
    public int id { get; set; }
    public long nroAutorizacionInterno { get; set; }
    public string pathDocumento { get; set; }
    public string patharchivoscaneadofrente { get; set; }
    public string patharchivoscaneadodorso { get; set; }
}

[System.Serializable]
public class transaccionesDocumentosList : List<transaccionDocumento>
{
}

/// <summary>
/// Wraps transaccionDocumento items under the transaccionesDocumentos key.
/// </summary>
[System.Serializable]
public class transaccionesDocumentosListResult
{
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    public transaccionesDocumentosList transaccionesDocumentos { get; set; }
}
