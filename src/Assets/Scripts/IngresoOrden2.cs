/*
 * Drives a Unity screen that builds an authorization order for one affiliate and posts it to a
 * REST service. The caller calls setAfiliado and setEntidad, then EnterForm, which fills the
 * header fields and starts a chain of POSTs: transaction types, then order types, and only then
 * swaps pnlCaller for pnlActual. The user adds services through a search dialog and edits
 * quantities in a grid that recomputes copay amounts. Autorizar checks the input, expands every
 * unit into its own detail line and sends the order. The reply routes to the rejected or next
 * panel and posts an audit record. _prestaciones and _rows stay parallel by index because
 * reloadGrid always rebuilds the rows in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Newtonsoft.Json;
public class IngresoOrden2 : MonoBehaviour, IClearMemory
{

    /// <summary>
    /// Indexed directly by cboTipoTransaccion.value, so the dropdown options must stay in the same
    /// order as this list; tiposTransacciones_Ok fills both together.
    /// </summary>
    tiposTransaccionesListResult _tiposTransaccionesListResult;
    prestacionesListResult _prestacionesListResult;
    tiposOrdenesListResult _tiposOrdenesListResult;
    ordenResult _ordenResult;
    /// <summary>
    /// Services chosen for the order, in grid order; element i is shown by _rows[i].
    /// </summary>
    prestacionesList _prestaciones;
    List<GameObject> _rows;
    /// <summary>
    /// Row objects of the search dialog; clearPrestacionesDialogGrid destroys them and also drops
    /// the search results they index into.
    /// </summary>
    List<GameObject> _rowsDialog;
    RESTAccess restAccess;
    afiliado _afiliado;
    prestacion _prestacionSeleccionada;
    int _idEntidad;
    Authentication _auth;

    [Header("InputField")]
    public InputField txtApellido;
    public InputField txtNombre;
    public InputField txtObraSocial;
    public InputField txtPlanObraSocial;
    public UIDropDownSearch uiddMedicosPrescriptores;
    public UIDropDownSearch uiddMedicosEfectores;
    public InputField txtCodigoPreautorizacion;

    public Dropdown cboTipoTransaccion;
    public Dropdown cboTipoOrden;
    public InputField txtCodigoPrestacion;
    public InputField txtDescripcionPrestacion;
    public InputField txtCantidadPrestacion;

    //Panels
    public GameObject pnlActual;
    public GameObject pnlCaller;
    public IngresoOrden3 pnlNext;
    public IngresoOrden5 pnlRechazada;
    public GameObject pnlDialogPrestaciones;
    public GameObject pnlShadow;
    public GameObject pnlDisableMenu;
    public GameObject pnlContainerPrestaciones;
    public GameObject pnlContainerPrestacionesDialog;
    public GameObject pnlError;
    public Text txtError;
    //Fila para la grilla
    public GameObject row;
    public GameObject rowDialog;
    public Text txtTotal;
    public Dropdown chkIVA;
    /// <summary>
    /// The listener rebuilds the grid on a transaction type change because that type's incremento
    /// flag changes every unit price.
    /// </summary>
    void Start()
    {
        restAccess = GameObject.Find("MainScreen").GetComponent<RESTAccess>();
        _auth = GameObject.Find("MainScreen").GetComponent<Authentication>();
        cboTipoTransaccion.onValueChanged.AddListener(delegate {
            reloadGrid();
        });
    }

    /// <summary>
    /// setAfiliado must run first, since the header reads _afiliado without null checks.
    /// clearMemory nulls _prestaciones, so the new list below must be created before anything else
    /// adds to it. The screen itself becomes visible later, in tiposOrdenes_Ok.
    /// </summary>
    public void EnterForm() {
        clearAll();
        clearMemory();
        txtApellido.text = _afiliado.apellido;
        txtNombre.text = _afiliado.nombre;
        txtObraSocial.text = _afiliado.obraSocial.nombre;
        txtPlanObraSocial.text = _afiliado.planObraSocial.nombrePlan;
        txtCodigoPreautorizacion.text = string.Empty;
        pnlError.SetActive(false);
        chkIVA.gameObject.SetActive(true);
        // Option 0 is the "not chosen" state that btnAutorizar rejects for taxed plans; the
        // control is shown only when the health plan's gravada flag is 'S'.
        chkIVA.value = 0;
        chkIVA.RefreshShownValue();
        if (_afiliado.obraSocial.gravada == 'S') {
            chkIVA.gameObject.SetActive(true);
        }else
        {
            chkIVA.gameObject.SetActive(false);
        }
        _prestaciones = null;
        _prestaciones = new prestacionesList();
        _rows = new List<GameObject>();
        _rowsDialog = new List<GameObject>();
        loadCombos();
        uiddMedicosEfectores.setText("");
        uiddMedicosEfectores.setId(-1);
        // The prescriber starts as "N/A" with id -1, and btnAutorizar sends -1 as
        // idMedicoPrescriptor in that case.
        uiddMedicosPrescriptores.setText("N/A");
        uiddMedicosPrescriptores.setId(-1);
        uiddMedicosPrescriptores.Select();
    }
    /// <summary>
    /// Nulls the cached lookups and destroys both grids' row objects; clearing the dialog grid also
    /// nulls _prestacionesListResult.
    /// </summary>
    public void clearMemory() {
        _tiposTransaccionesListResult = null;
        _tiposOrdenesListResult = null;        
        _prestacionesListResult = null;
        _prestaciones = null;
        clearPrestacionesGrid();
        clearPrestacionesDialogGrid();
    }
    public void setAfiliado(afiliado afiliado) {
        _afiliado = afiliado;
    }
    /// <summary>
    /// Also points the performing-doctor search at this entity's doctors, so it must run before the
    /// user searches.
    /// </summary>
    public void setEntidad(int Entidad) {
        _idEntidad = Entidad;
        uiddMedicosEfectores.serviceURI = "/Medicos/Entidad/" + Entidad.ToString();
    }
    /// <summary>
    /// The checks run in order: performing doctor, IVA choice on taxed plans, at least one service.
    /// The first failure shows its message and stops without sending.
    /// </summary>
    public void btnAutorizar_click() {
        if (uiddMedicosEfectores.getId() == -1) {
            txtError.text = "Debe seleccionar un médico efector";
            pnlError.SetActive(true);
            return;
        }
        if (_afiliado.obraSocial.gravada == 'S' &&  chkIVA.value == 0)
        {
            txtError.text = "Debe seleccionar si aplica IVA o no";
            pnlError.SetActive(true);
            return;
        }
        if (_prestaciones.Count == 0 ) {
            txtError.text = "Debe cargar al menos una prestación";
            pnlError.SetActive(true);
            return;
        }
        pnlError.SetActive(false);
        orden autorizacionOrden = new orden();
        autorizacionOrden.id = 0;
        autorizacionOrden.ordenDetail = new ordenDetailList();
        autorizacionOrden.afiliado = _afiliado;
        autorizacionOrden.idEntidad = _idEntidad;
        autorizacionOrden.idEstado = (int)estadoTransaccionEnum.OrdenVerificadaSinImagenes;
        // When the id is neither -1 nor positive, idMedicoEfector keeps whatever default orden
        // gives it.
        if (uiddMedicosEfectores.getId() > 0) {
            autorizacionOrden.idMedicoEfector = uiddMedicosEfectores.getId();
        }
        autorizacionOrden.idMedicoPrescriptor = -1;
        if (uiddMedicosPrescriptores.getId() > 0) {
                autorizacionOrden.idMedicoPrescriptor = uiddMedicosPrescriptores.getId();
        }
        autorizacionOrden.idTipoTransaccion = _tiposTransaccionesListResult.tiposTransacciones[cboTipoTransaccion.value].id;
        autorizacionOrden.idTipoOrden = _tiposOrdenesListResult.tiposOrdenes[cboTipoOrden.value].id;
        autorizacionOrden.nroPreautorizacion = txtCodigoPreautorizacion.text;
        //Dado que se permiten cantidades, tengo que insertar una cantidad de detalle igual a la cantidad de prestaciones
        int contador = 0;
        for (int p = 0; p < _prestaciones.Count; p++)
        {
            float arancel = 0;
            // Uses the same formula as reloadGrid. An importe of 1000 with 20% coseguro gives 200,
            // and with a 10% increment applied, 220.
            arancel = (_prestaciones[p].importePrestacion * (_prestaciones[p].porcentajeCoseguro / 100));
            if (_tiposTransaccionesListResult.tiposTransacciones[cboTipoTransaccion.value].incremento)
            {
                arancel *= (1 + _prestaciones[p].porcentajeIncremento / 100);
            }
            int cantidad = 0;
            try
            {
                // The quantity is read from the row's input text, not from
                // _prestaciones[p].Cantidad, which relies on _rows[p] matching _prestaciones[p].
                // Text that will not parse counts as 1, and zero or a negative number adds no
                // lines for that service.
                cantidad = int.Parse(_rows[p].transform.Find("Cantidad").GetComponent<InputField>().text);
            }
            catch (Exception)
            {
                cantidad = 1;
            }
            for (int cantidadPrestacion = 0; cantidadPrestacion < cantidad  ; cantidadPrestacion++)
            {
                contador += 1;
                ordenDetail detalle = new ordenDetail();
              
                detalle.arancel = arancel;
                detalle.cantidad = 1;
                detalle.idPrestacion = _prestaciones[p].id;
                detalle.nroItem = contador;
                autorizacionOrden.ordenDetail.Add(detalle);
            }
        }
        // IVA option 1 marks the order as taxed; any other option, or an untaxed plan, gives 'N'.
        if (_afiliado.obraSocial.gravada == 'S' && chkIVA.value == 1)
        {
            autorizacionOrden.gravada = 'S';
        }else
        {
            autorizacionOrden.gravada = 'N';
        }
        string ordenJson = JsonConvert.SerializeObject(autorizacionOrden);
        // The reply arrives asynchronously in autorizacion_Ok; autorizacion_error only logs it.
        restAccess.POST("/Autorizacion", ordenJson, autorizacion_Ok,autorizacion_error);
    }
    public void btnAnterior_click()
    {
        btnBack_click();
    }


    public void btnAddPrestacion_click() {
        // At most nine services can be added; once the list holds nine, the button does nothing.
        if (_prestaciones.Count < 9) {
            txtCodigoPrestacion.text = "";
            txtDescripcionPrestacion.text = "";
            clearPrestacionesDialogGrid();
            pnlDialogPrestaciones.SetActive(true);
            pnlShadow.SetActive(true);
            pnlDisableMenu.SetActive(true);
            txtCodigoPrestacion.Select();
            txtCodigoPrestacion.ActivateInputField();

        }
    }

    /// <summary>
    /// Removing shifts later indices down, so the grid is rebuilt and every Remove button captures
    /// its new index.
    /// </summary>
    public void btnRemovePrestacion_click(int index)
    {
        _prestaciones.RemoveAt(index);
        reloadGrid();
    }

    public void btnBuscarPrestacion_click() {
        string codigoPrestacion = txtCodigoPrestacion.text.Trim();
        string descripcionPrestacion = txtDescripcionPrestacion.text.Trim();
        string uri = "";
        // Searches only when the trimmed code or description is non-empty, and passes no error
        // callback.
        if (descripcionPrestacion != "" || codigoPrestacion != "" ) {
            uri = "/Prestaciones/Entidad/Buscar";
            var buscar = new busqueda() {
                id = _idEntidad,
                descripcion = descripcionPrestacion,
                codigo = codigoPrestacion
            };
            string busquedaJson = JsonConvert.SerializeObject(buscar);
            restAccess.POST(uri, busquedaJson, prestaciones_Ok, null);
        }
    }

    public void btnSeleccionarPrestacion_click(int index) {
        txtCodigoPrestacion.text = "";
        txtDescripcionPrestacion.text = "";
        pnlDialogPrestaciones.SetActive(false);
        pnlShadow.SetActive(false);
        pnlDisableMenu.SetActive(false);
        // This must be read before clearPrestacionesDialogGrid, which nulls
        // _prestacionesListResult. The quantity is reset to 1 because the grid starts each added
        // service there.
        _prestacionSeleccionada = _prestacionesListResult.prestaciones[index];
        _prestacionSeleccionada.Cantidad = 1;
        _prestaciones.Add(_prestacionSeleccionada);
        clearPrestacionesDialogGrid();
        reloadGrid();
        uiddMedicosPrescriptores.Select();
    }
    public void btnBackDialogPrestacion_click() {
        txtCodigoPrestacion.text = "";
        txtDescripcionPrestacion.text = "";
        clearPrestacionesDialogGrid();
        pnlDialogPrestaciones.SetActive(false);
        pnlShadow.SetActive(false);
        pnlDisableMenu.SetActive(false);
        uiddMedicosPrescriptores.Select();
    }
    /// <summary>
    /// Destroys both grids and drops the cached data before showing the calling panel again.
    /// </summary>
    public void btnBack_click()
    {
        clearPrestacionesDialogGrid();
        clearPrestacionesGrid();
        clearMemory();
        pnlActual.SetActive(false);
        pnlCaller.SetActive(true);
    }
    void clearAll() {
        // Registers this screen as the current script in the menuControl on MainScreen.
        GameObject.Find("MainScreen").GetComponent<menuControl>()._scriptActual = this;
        pnlError.SetActive(false);
    }
    void clearPrestacionesGrid() {
        if (_rows != null) {
            for (int i = 0; i < _rows.Count;i++)
            {
                Destroy(_rows[i]);
            }
            _rows.Clear();
        }
    }
    void clearPrestacionesDialogGrid() {
        if (_rowsDialog != null) {
            for (int i = 0; i < _rowsDialog.Count; i++)
            {
                Destroy(_rowsDialog[i]);
            }
            _rowsDialog.Clear();
            _prestacionesListResult = null;
        }        
    }
    /// <summary>
    /// Only starts the chain; tiposTransacciones_Ok requests the order types in turn.
    /// </summary>
    void loadCombos() {      
        restAccess.POST("/TiposTransacciones", null , tiposTransacciones_Ok, null);
    }

    /// <summary>
    /// Rows sit 40 units apart to match the container height that reloadGrid sets to count * 40.
    /// Index is copied to a local so each closure keeps this row's position.
    /// </summary>
    void AddRow(int i , string descripcion, string precio, string cantidad) {
        GameObject objectRow = Instantiate(row);
        objectRow.transform.SetParent(pnlContainerPrestaciones.transform);
        objectRow.transform.localScale = new Vector3(1,1,1);
        RectTransform rt = objectRow.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0, -40*i);
        rt.offsetMax = new Vector2(0, rt.offsetMax.y);
        rt.Find("Descripcion").GetComponent<Text>().text = descripcion;
        rt.Find("Precio").GetComponent<Text>().text = precio;
        InputField inpCantidad = rt.Find("Cantidad").GetComponent<InputField>();
        inpCantidad.text = cantidad;
        int index = i;
        // Every keystroke that parses updates the service's Cantidad, while text that will not
        // parse leaves the old value. Totals are refreshed only on end edit.
        inpCantidad.onValueChanged.AddListener(delegate (string x) {
            {
                if (!string.IsNullOrEmpty(inpCantidad.text))
                {
                    try
                    {
                        _prestaciones[index].Cantidad = int.Parse(inpCantidad.text);
                    }
                    catch (Exception)
                    {
                    }
                }


            }
        });
        inpCantidad.onEndEdit.AddListener(delegate { reloadGrid(); });
        rt.Find("FilaSelected/Remove").GetComponent<Button>().onClick.AddListener(() => {
            btnRemovePrestacion_click(index);
        });
        _rows.Add(objectRow);
    }
    void AddRowDialog(int i, string codigo, string descripcion) {
        GameObject objectRow = Instantiate(rowDialog);
        objectRow.transform.SetParent(pnlContainerPrestacionesDialog.transform);
        objectRow.transform.localScale = new Vector3(1, 1, 1);
        RectTransform rt = objectRow.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0, -40 * i);
        rt.offsetMax = new Vector2(0, rt.offsetMax.y);
        rt.Find("Codigo").GetComponent<Text>().text = codigo;
        rt.Find("Descripcion").GetComponent<Text>().text = descripcion;
        int index = i;
        rt.Find("FilaSelected/Select").GetComponent<Button>().onClick.AddListener(() => {
            btnSeleccionarPrestacion_click(index);
        });
        _rowsDialog.Add(objectRow);
    }
    /// <summary>
    /// Destroys and recreates every row, so handlers never point at stale indices. The price column
    /// shows the per-unit arancel, while the total multiplies by quantity. A unit arancel of 220
    /// with quantity 3 adds 660.
    /// </summary>
    void reloadGrid() {
        clearPrestacionesGrid();
        int count = _prestaciones.Count;
        RectTransform rt = pnlContainerPrestaciones.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, count * 40);
        float total = 0;
        for (int i = 0 ; i < _prestaciones.Count ; i++) {
            float arancel = 0;
            arancel = (_prestaciones[i].importePrestacion * (_prestaciones[i].porcentajeCoseguro / 100));
            // Throws if the transaction types have not loaded yet, because the list is indexed
            // without a null check.
            if (_tiposTransaccionesListResult.tiposTransacciones[cboTipoTransaccion.value].incremento )
            {
                arancel *= (1 + _prestaciones[i].porcentajeIncremento / 100);
            }
            // Se utilizan cantidades: el total suma el arancel de cada unidad
            total += arancel * _prestaciones[i].Cantidad;
            string precio = arancel.ToString("0.00");
            // The code is padded with spaces and cut to 10 characters, so "AB12" becomes "AB12"
            // plus six spaces, then a space and the description.
            AddRow(i, (_prestaciones[i].codigoPrestacion + "          ").Substring(0, 10) + " " + _prestaciones[i].descripcionPrestacion, precio, _prestaciones[i].Cantidad.ToString());
        }
        txtTotal.text = total.ToString("0.00");
    }
    
    void tiposTransacciones_Ok(string results) {
        _tiposTransaccionesListResult = JsonConvert.DeserializeObject<tiposTransaccionesListResult>(results);
        // The options are cleared even when the reply carries an error, which leaves the dropdown
        // empty with value 0.
        cboTipoTransaccion.options.Clear();
        if (_tiposTransaccionesListResult.ErrorCode == 0 && _tiposTransaccionesListResult.tiposTransacciones != null && _tiposTransaccionesListResult.tiposTransacciones.Count > 0) {
            for (int i = 0; i < _tiposTransaccionesListResult.tiposTransacciones.Count; i++) {
                cboTipoTransaccion.options.Add(new Dropdown.OptionData(_tiposTransaccionesListResult.tiposTransacciones[i].descripcionTipoTransaccion));
            }            
        }
        cboTipoTransaccion.value = 0;
        cboTipoTransaccion.RefreshShownValue();
        // Order types are requested only after transaction types arrive, which makes both lists
        // load in sequence.
        restAccess.POST("/TiposOrdenes", null, tiposOrdenes_Ok, null);
    }
    void tiposOrdenes_Ok(string results) {
        _tiposOrdenesListResult = JsonConvert.DeserializeObject<tiposOrdenesListResult>(results);
        cboTipoOrden.options.Clear();
        if (_tiposOrdenesListResult.ErrorCode == 0 && _tiposOrdenesListResult.tiposOrdenes != null && _tiposOrdenesListResult.tiposOrdenes.Count > 0) {
            for (int i = 0; i < _tiposOrdenesListResult.tiposOrdenes.Count; i++) {
                cboTipoOrden.options.Add(new Dropdown.OptionData(_tiposOrdenesListResult.tiposOrdenes[i].descripcionTipoOrden));
            }            
        }
        // Order type defaults to option index 5, which assumes the reply holds at least six
        // entries.
        cboTipoOrden.value = 5;
        cboTipoOrden.RefreshShownValue();
        // The panel switch happens here, at the end of the load chain, so the form appears only
        // after both dropdowns are filled.
        pnlCaller.SetActive(false);
        pnlActual.SetActive(true);
    }

    /// <summary>
    /// Replaces any earlier results. Each dialog row's Select button indexes into this list, so it
    /// has to stay set until a choice is made.
    /// </summary>
    void prestaciones_Ok(string results) {
        clearPrestacionesDialogGrid();
        _prestacionesListResult = JsonConvert.DeserializeObject<prestacionesListResult>(results);
        if (_prestacionesListResult.ErrorCode == 0 && _prestacionesListResult.prestaciones != null) {
            int count = _prestacionesListResult.prestaciones.Count;
            RectTransform rt = pnlContainerPrestacionesDialog.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, count * 40);
            for (int i = 0; i < _prestacionesListResult.prestaciones.Count;i++)
            {
                AddRowDialog(i, _prestacionesListResult.prestaciones[i].codigoPrestacion, _prestacionesListResult.prestaciones[i].descripcionPrestacion);
            }
        }
        
        
    }
    void autorizacion_error(string results) {
        Debug.Log(results);
    }
    /// <summary>
    /// A successful reply with transaction state id 2 goes to the rejected panel; any other state
    /// goes to the next panel.
    /// </summary>
    void autorizacion_Ok(string results) {
        _ordenResult = JsonConvert.DeserializeObject<ordenResult>(results);
        if (_ordenResult.ErrorCode == 0)
        {

            if (_ordenResult.estadoTransaccion.id == 2 ) {
                pnlRechazada.setOrden(_ordenResult);
                pnlRechazada.EnterForm();
            }
            else {
                pnlNext.setOrden(_ordenResult);
                pnlNext.EnterForm(false);
            }
        }
        /* Aquí uso la temática de auditoría*/
        if (_ordenResult.id != -1)
        {
            auditoria _auditoria = new auditoria()
            {
                idTransaccion = _ordenResult.id,
                idLogin = _auth.getLoginInfo().idLogin,
                idEstadoTransaccion = _ordenResult.estadoTransaccion.id

            };
            string auditoriaJson = JsonConvert.SerializeObject(_auditoria);
            restAccess.POST("/Auditoria/Add", auditoriaJson, auditoria_Ok, null);
        }
    }
    /// <summary>
    /// The audit reply is ignored.
    /// </summary>
    void auditoria_Ok(string results) {
        
    }
}
