/*
 * Shows a stored order's details in input fields and lists each of its items as a row cloned from
 * a template under a container. setOrden stores the order, then EnterForm removes the rows from
 * any previous call, fills the fields and adds one row per item, 40 units apart. The items are not
 * grouped or capped. _rows keeps the clones so the next EnterForm can destroy them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrdenConsulta : MonoBehaviour
{
    private ordenResult _ordenResult;
    /// <summary>
    /// Clones made by AddRow, created in Start. clearGrid skips a null list, but AddRow needs the
    /// list to exist, so EnterForm must run after Start.
    /// </summary>
    private List<GameObject> _rows;

    public UnityEngine.UI.InputField txtfechaHora;
    public UnityEngine.UI.InputField txtEntidad;
    public UnityEngine.UI.InputField txtMedico;
    public UnityEngine.UI.InputField txtMatricula;
    public UnityEngine.UI.InputField txtAfiliado;
    public UnityEngine.UI.InputField txtTelefono;
    public UnityEngine.UI.InputField txtDNI;
    public UnityEngine.UI.InputField txtSexo;
    public UnityEngine.UI.InputField txtObraSocial;
    public UnityEngine.UI.InputField txtPlanObraSocial;
    public UnityEngine.UI.InputField txtNroOrden;
    public UnityEngine.UI.InputField txtNroAutorizacionObraSocial;
    public UnityEngine.UI.InputField txtNroPreautorizacion;

    public UnityEngine.GameObject pnlContainer;
    public UnityEngine.GameObject row;

    private void Start()
    {
        _rows = new List<GameObject>();
    }

    public void EnterForm()
    {
        clearGrid();

        txtAfiliado.text = _ordenResult.afiliado.apellido + ", " + _ordenResult.afiliado.nombre;
        txtDNI.text = _ordenResult.afiliado.numeroDocumento;
        // Any value other than 'M' shows as FEMENINO.
        txtSexo.text = _ordenResult.afiliado.sexo == 'M' ? "MASCULINO" : "FEMENINO";
        txtEntidad.text = _ordenResult.entidad.razonSocial;
        // Same layout as the order panel: fecha as year, month and day characters shown
        // day/month/year, and hora's first four characters as HH:MM.
        string l_fecha = _ordenResult.fecha.Substring(6, 2) + "/" + _ordenResult.fecha.Substring(4, 2) + "/" + _ordenResult.fecha.Substring(0, 4) + " " + _ordenResult.hora.Substring(0, 2) + ":" + _ordenResult.hora.Substring(2, 2);
        txtfechaHora.text = l_fecha;
        txtMedico.text = _ordenResult.medicoEfector.apellido + ", " + _ordenResult.medicoEfector.nombre;
        txtMatricula.text = _ordenResult.medicoEfector.numeroMatricula;
        txtNroOrden.text = _ordenResult.nroAutorizacionInterno.ToString();
        txtNroAutorizacionObraSocial.text = _ordenResult.nroAutorizacionObraSocial;
        txtNroPreautorizacion.text = _ordenResult.nroPreautorizacion;
        txtTelefono.text = _ordenResult.afiliado.telefono;
        txtObraSocial.text = _ordenResult.afiliado.obraSocial.nombre;
        txtPlanObraSocial.text = _ordenResult.afiliado.planObraSocial.nombrePlan;

        int cantidadPrestaciones = _ordenResult.ordenDetail.Count;
        RectTransform rt = pnlContainer.GetComponent<RectTransform>();
        // The container height matches the 40-unit row spacing used in AddRow; for example, three
        // items give a height of 120.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, cantidadPrestaciones * 40);

        for (int i = 0; i < _ordenResult.ordenDetail.Count; i++)
        {
            // Every item gets its own row, so a repeated code appears once per item with that
            // item's arancel.
            AddRow(i, _ordenResult.ordenDetail[i].prestacion.codigoPrestacion, _ordenResult.ordenDetail[i].prestacion.descripcionPrestacion, _ordenResult.ordenDetail[i].arancel);
        }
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

    /// <summary>
    /// Places row i at y = -40 * i from the container's anchor, so i = 2 sits at -80. The right
    /// offset is pinned to the container's edge. The template needs children named Codigo,
    /// Descripcion and Precio with Text components, or Find returns null and the call throws.
    /// </summary>
    private void AddRow(int i, string codigo, string descripcion, float precio)
    {
        GameObject go = Instantiate(row);
        go.transform.SetParent(pnlContainer.transform);
        // SetParent keeps the world scale by default, so the local scale is reset to 1 to match
        // the container.
        go.transform.localScale = new Vector3(1, 1, 1);

        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0, -40 * i);
        rt.offsetMax = new Vector2(0, rt.offsetMax.y);

        Text childText;
        childText = rt.Find("Codigo").GetComponent<Text>();
        childText.text = codigo;

        childText = rt.Find("Descripcion").GetComponent<Text>();
        childText.text = descripcion;

        childText = rt.Find("Precio").GetComponent<Text>();
        childText.text = precio.ToString("0.00");

        _rows.Add(go);
    }

}
