/*
 * Shows an order's audit history as a list of rows. setOrden stores the order, and EnterForm
 * clears any existing rows before posting to the audit endpoint with that order's id. The success
 * callback deserializes the reply, sizes the container at 40 units per item and adds one coloured
 * row for each entry. Rows are kept in _rows so the next EnterForm can destroy them. Start and
 * setOrden must both run before EnterForm.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Historial : MonoBehaviour
{
    private ordenResult _ordenResult;
    private List<GameObject> _rows;
    private RESTAccess restAccess;
    public GameObject pnlContainer;
    public GameObject row;

    // Start is called before the first frame update
    void Start()
    {
        _rows = new List<GameObject>();
        restAccess = GameObject.Find("MainScreen").GetComponent<RESTAccess>();
    }

    public void EnterForm()
    {
        clearGrid();
        // The request runs asynchronously, so rows appear only when auditoria_Ok is called.
        restAccess.POST("/Auditoria/" + _ordenResult.id.ToString(), null, auditoria_Ok, null);
    }

    public void setOrden(ordenResult ordenResult)
    {
        _ordenResult = ordenResult;
    }

    private void clearGrid()
    {
        if (_rows != null)
        {
            for (int i = 0; i < _rows.Count; i++)
            {
                Destroy(_rows[i]);
            }
            _rows.Clear();
        }
    }

    private void AddRow(int i, string fecha, string usuario, string estado, int idEstado)
    {
        GameObject _row = Instantiate(row);
        _row.transform.SetParent(pnlContainer.transform);
        _row.transform.localScale = new Vector3(1, 1, 1);
        RectTransform _rect = _row.GetComponent<RectTransform>();
        // Each row sits 40 units below the previous one, so row 3 lands at y = -120, inside the
        // container height set in auditoria_Ok.
        _rect.anchoredPosition = new Vector2(0, -40 * i);
        // Zeroing the right offset stretches the row to its parent's right edge.
        _rect.offsetMax = new Vector2(0, _rect.offsetMax.y);

        _rect.transform.Find("FechaHora").GetComponent<Text>().text = fecha;
        _rect.transform.Find("Descripcion").GetComponent<Text>().text = usuario;

        Text estatus = _rect.transform.Find("Estado").GetComponent<Text>();
        estatus.text = estado;

        // These checks run in order, so a later match overrides an earlier colour.
        if (idEstado == (int)estadoTransaccionEnum.OrdenVerificadaSinImagenes)
            estatus.color = Color.blue;

        if (idEstado == 2 || idEstado > 3)
            estatus.color = Color.red;

        if (idEstado == (int)estadoTransaccionEnum.VerificadaYRechazada)
            estatus.color = new Color32(0, 170, 80, 255);

        _rows.Add(_row);
    }

    #region Callbacks

    private void auditoria_Ok(string results)
    {
        auditoriaResult _lista = JsonConvert.DeserializeObject<auditoriaResult>(results);
        // If items is null, nothing is drawn and the grid stays empty after the earlier clear.
        if (_lista.items == null) return;
        int _count = _lista.items.Count;

        RectTransform _rect = pnlContainer.GetComponent<RectTransform>();
        _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, _count * 40);

        for(int i = 0; i < _lista.items.Count; i++)
        {
            // fecha is read as yyyyMMdd and shown as dd/MM/yy, and hora gives HH:mm from its first
            // four characters. Shorter strings throw.
            string dt = _lista.items[i].fecha.Substring(6, 2) + "/" +
                        _lista.items[i].fecha.Substring(4, 2) + "/" +
                        _lista.items[i].fecha.Substring(2, 2) + " " +
                        _lista.items[i].hora.Substring(0, 2) + ":" +
                        _lista.items[i].hora.Substring(2, 2);
            AddRow(i, dt, _lista.items[i].login.nombre.ToUpper(), _lista.items[i].estadoTransaccion.descripcionEstadoTransaccion, _lista.items[i].estadoTransaccion.id);
        }

    }

    #endregion
}
