/*
 * One audit record for a transaction, holding who acted, the transaction id and its state, with
 * date and time kept as separate strings.
 */
using System;

/// <summary>
/// Summary description for auditoriaItem
/// </summary>
/// 
[System.Serializable]
public class auditoriaItem
{
    public int id { get; set; }
    public login login { get; set; }
    public int idTransaccion { get; set; }
    public estadoTransaccion estadoTransaccion { get; set; }
    public string fecha { get; set; }
    public string hora { get; set; }
}
