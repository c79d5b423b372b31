/*
 * Order search screen: it filters orders by date range, state, entity, doctor, insurer and
 * order-number range, and lists the matches as clickable rows. EnterForm clears the form, presets
 * the dropdowns from the logged-in user's role and requests the state list. estadoTransacciones_Ok
 * fills the state dropdown and only then shows the panel. btnBuscar_click validates the dates,
 * builds an ordenBusqueda with -1 for unset ids and numbers, and posts it; ordenes_Ok rebuilds the
 * grid from the response. The page buttons rerun that search through the _paginando flag, and a
 * row click opens the order in VisualizarOrden, with UpdateGrilla later patching that row through
 * the shared _index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class Auditoria : MonoBehaviour, IClearMemory
{
    //************************************************************************************************************************
    private ordenesListResult _ordenesListResult = null;
    private medicosListResult _medicosEfectoresListResult = null;
    private obrasSocialesListResult _obrasSocialesListResult = null;
    private estadoTransaccionesListResult _estadoTransaccionesListResult = null;
    private entidadesListResult _entidadesListResult = null;
    /// <summary>
    /// Row objects created by AddRow, kept in the same order as _ordenesListResult.ordenes, so a
    /// single index addresses both the order data and its on-screen row.
    /// </summary>
    private List<GameObject> _rows = null;
    private RESTAccess restAccess = null;
    private Authentication _auth = null;
    /// <summary>
    /// Position of the order last opened with btnSeleccionarOrden_click; UpdateGrilla writes back
    /// to that position.
    /// </summary>
    private int _index;
    /// <summary>
    /// _paginaActual is sent as paginaActual with each search. _paginando is set by the page
    /// buttons just before they call btnBuscar_click, so that call keeps the chosen page instead of
    /// going back to 1.
    /// </summary>
    private int _paginaActual = 1;
    private bool _paginando = false;
    //************************************************************************************************************************
    public InputField txtFechaDesde;
    public InputField txtFechaHasta;
    public Text lblFechaDesde;
    public Text lblFechaHasta;
    public Dropdown cboEstado;
    public UIDropDownSearch uiddEntidad;
    public UIDropDownSearch uiddMedico;
    public UIDropDownSearch uiddObraSocial;
    public InputField txtNroOrdenDesde;
    public InputField txtNroOrdenHasta;
    public GameObject pnlActual;
    public GameObject pnlCaller;
    public OrdenConsulta _ordenConsulta;
    public GameObject pnlContainer;
    public GameObject row;
    /// <summary>
    /// Public, but Start replaces it with the component found on MainScreen.
    /// </summary>
    public VisualizarOrden _visualizarOrden;

    void Start()
    {
        // RESTAccess, Authentication and VisualizarOrden are all looked up on the object named
        // MainScreen.
        restAccess = GameObject.Find("MainScreen").GetComponent<RESTAccess>();
        _auth = GameObject.Find("MainScreen").GetComponent<Authentication>();
        _visualizarOrden = GameObject.Find("MainScreen").GetComponent<VisualizarOrden>(); 

        _rows = new List<GameObject>();

        // Typed dates are reformatted as soon as the user leaves each field; the lambdas ignore
        // the text argument because the handlers reread the fields themselves.
        txtFechaDesde.onEndEdit.AddListener((i) => { desdeFechaEndEdit(); });
        txtFechaHasta.onEndEdit.AddListener((i) => { hastaFechaEndEdit(); });

        // The page box is never user-editable. Its enabled flag means a search has already run,
        // and the page buttons check that flag before paging.
        pnlActual.transform.Find("txtPaginaActual").GetComponent<InputField>().enabled = false;
        pnlActual.transform.Find("txtPaginaActual").GetComponent<InputField>().readOnly = true;
        pnlActual.transform.Find("txtPaginaActual").GetComponent<InputField>().text = _paginaActual.ToString();
    }

    /// <summary>
    /// Entry point from the menu: it resets the text filters and dropdowns, then requests the
    /// states. The panel itself appears only when estadoTransacciones_Ok receives that response.
    /// </summary>
    public void EnterForm()
    {
        clearAll();
        loadCombos();
    }

    //************************************************************************************************************************
    //Mis implementaciones de interfaces
    public void clearMemory()
    {
        // Drops the cached responses and destroys the grid rows; after this, _ordenesListResult
        // stays null until the next search response arrives.
        _ordenesListResult = null;
        _medicosEfectoresListResult = null;
        _obrasSocialesListResult = null;
        _estadoTransaccionesListResult = null;
        _entidadesListResult = null;

        clearGrid();
    }

    /// <summary>
    /// Advances one page and reruns the current filters. For example, on page 3 it sets 4 and flags
    /// _paginando, and btnBuscar_click then sends paginaActual 4. It does nothing until a search
    /// has enabled the page box.
    /// </summary>
    public void btnSiguiente_click()
    {
        if (pnlActual.transform.Find("txtPaginaActual").GetComponent<InputField>().enabled)
        {
            _paginaActual += 1;
            pnlActual.transform.Find("txtPaginaActual").GetComponent<InputField>().text = _paginaActual.ToString();
            _paginando = true;
            btnBuscar_click();
        }
    }

    public void btnAtras_click()
    {
        if (pnlActual.transform.Find("txtPaginaActual").GetComponent<InputField>().enabled)
        {
            // The page is floored at 1; on page 1 the search still reruns for page 1.
            if (_paginaActual > 1) _paginaActual -= 1; else _paginaActual = 1;
            pnlActual.transform.Find("txtPaginaActual").GetComponent<InputField>().text = _paginaActual.ToString();
            _paginando = true;
            btnBuscar_click();
        }
    }

    public void btnBuscar_click()
    {
        // Una busqueda nueva (no un cambio de pagina) empieza en la primera pagina
        if (!_paginando) _paginaActual = 1;
        // The flag is cleared at once, so the next plain Buscar click resets to page 1 again.
        _paginando = false;
        pnlActual.transform.Find("txtPaginaActual").GetComponent<InputField>().text = _paginaActual.ToString();
        // Only the date formats are checked here; the other filters are sent as they stand.
        if (validateFields())
        {
            // Enabling the page box here is what lets the Siguiente and Atras buttons act.
            pnlActual.transform.Find("txtPaginaActual").GetComponent<InputField>().enabled = true;

            string fechaDesde = txtFechaDesde.text.Trim();
            string fechaHasta = txtFechaHasta.text.Trim();
            // dd/MM/yyyy becomes yyyyMMdd by taking characters 6-9, 3-4 and 0-1. validateFields
            // has already required that exact format, so the slices stay in range.
            if (fechaDesde != "")
            {
                fechaDesde = fechaDesde.Substring(6, 4) + fechaDesde.Substring(3, 2) + fechaDesde.Substring(0, 2);
            }
            else
            {
                // An empty bound becomes all zeros for the start and all nines for the end, which
                // brackets every eight-digit yyyyMMdd value.
                fechaDesde = "00000000";
            }
            if (fechaHasta != "")
            {
                fechaHasta = fechaHasta.Substring(6, 4) + fechaHasta.Substring(3, 2) + fechaHasta.Substring(0, 2);
            }
            else
            {
                fechaHasta = "99999999";
            }

            ordenBusqueda search = new ordenBusqueda();
            search.fechaDesde = fechaDesde;
            search.fechaHasta = fechaHasta;
            search.paginaActual = _paginaActual;
            // Both branches send the dropdown's id, where -1 is the value loadCombos stores when
            // nothing is chosen.
            if (uiddEntidad.getId() != -1)
            {
                search.idEntidad = uiddEntidad.getId();
            }
            else
            {
                search.idEntidad = -1;
            }
            // Indices 0 to 4 are the five fixed options that estadoTransacciones_Ok adds first,
            // and the negative ids pair with its grouped choices (all, all rejections, all
            // pending). Cases 5 and 6 send fixed ids. Any higher index falls to default, which
            // finds the server state whose description equals the selected option text.
            switch (cboEstado.value)
            {
                case 0:
                    search.idEstadoTransaccion = -1;
                    break;
                case 1:
                    search.idEstadoTransaccion = -2;
                    break;
                case 2:
                    search.idEstadoTransaccion = (int)estadoTransaccionEnum.OrdenVerificadaSinImagenes;
                    break;
                case 3:
                    search.idEstadoTransaccion = (int)estadoTransaccionEnum.ImagenesCargadas;
                    break;
                case 4:
                    search.idEstadoTransaccion = -3;
                    break;
                case 5:
                    search.idEstadoTransaccion = (int)estadoTransaccionEnum.VerificadaYRechazada;
                    break;
                case 6:
                    search.idEstadoTransaccion = 4;  //RECHAZADA
                    break;
                default:
                    search.idEstadoTransaccion = _estadoTransaccionesListResult.estadoTransacciones.Find(e => e.descripcionEstadoTransaccion == cboEstado.options[cboEstado.value].text).id;
                    break;
            }
            if (uiddMedico.getId() != -1)
            {
                search.idMedicoEfector = uiddMedico.getId();
            }
            else
            {
                search.idMedicoEfector = -1;
            }
            if (uiddObraSocial.getId() != -1)
            {
                search.idObraSocial = uiddObraSocial.getId();
            }
            else
            {
                search.idObraSocial = -1;
            }
            string nroOrdenDesde = txtNroOrdenDesde.text;
            // Text that fails long.Parse is sent as -1, the same value used for an empty field.
            if (nroOrdenDesde != "")
            {
                long nroOrden = -1;
                try { nroOrden = long.Parse(nroOrdenDesde); } catch (System.Exception) { nroOrden = -1; }
                search.nroOrdenDesde = nroOrden.ToString();
            }
            else
            {
                search.nroOrdenDesde = "-1";
            }
            string nroOrdenHasta = txtNroOrdenHasta.text;
            if (nroOrdenHasta != "")
            {
                long nroOrden = -1;
                try { nroOrden = long.Parse(nroOrdenHasta); } catch (System.Exception) { nroOrden = -1; }
                search.nroOrdenHasta = nroOrden.ToString();
            }
            else
            {
                search.nroOrdenHasta = "-1";
            }
            // The filters travel as ordenBusqueda JSON; the response goes to ordenes_Ok, which
            // rebuilds the grid.
            string jsonSearch = JsonConvert.SerializeObject(search);
            restAccess.POST("/Ordenes", jsonSearch, ordenes_Ok, null);
        }
    }

    /// <summary>
    /// Stores the row index for UpdateGrilla and fetches the full order by its id. The index comes
    /// from the lambda that AddRow builds for each row.
    /// </summary>
    public void btnSeleccionarOrden_click(int index)
    {
        _index = index;
        restAccess.POST("/Orden/" + _ordenesListResult.ordenes[index].id, null, orden_Ok, null);
    }

    /// <summary>
    /// Passes the full order to VisualizarOrden, then opens that form.
    /// </summary>
    private void orden_Ok(string results)
    {
        ordenResult orden = JsonConvert.DeserializeObject<ordenResult>(results);
        _visualizarOrden.setOrden(orden);
        _visualizarOrden.EnterForm();
    }

    /// <summary>
    /// Updates the order at _index in both the data and the grid, so it applies to the order last
    /// opened here. As in ordenes_Ok, ids above 6 read REVISAR OBSERVACIONES.
    /// </summary>
    public void UpdateGrilla(estadoTransaccion estadoTransaccion)
    {
        _ordenesListResult.ordenes[_index].estadoTransaccion = estadoTransaccion;
        Text estado = _rows[_index].GetComponent<RectTransform>().Find("Estado").GetComponent<Text>();
        estado.text = estadoTransaccion.id > 6 ? "REVISAR OBSERVACIONES" : estadoTransaccion.descripcionEstadoTransaccion;
        // The ifs run in order and the last match sets the colour. Because && binds tighter than
        // ||, red covers id 2 or any id above 3 other than ImagenesCargadas, and
        // VerificadaYRechazada is then recoloured green.
        if (estadoTransaccion.id == (int)estadoTransaccionEnum.OrdenVerificadaSinImagenes) estado.color = Color.gray;
        if (estadoTransaccion.id == (int)estadoTransaccionEnum.ImagenesCargadas) estado.color = Color.blue;
        if (estadoTransaccion.id == 2 || estadoTransaccion.id > 3 && estadoTransaccion.id != (int)estadoTransaccionEnum.ImagenesCargadas) estado.color = Color.red;
        if (estadoTransaccion.id == (int)estadoTransaccionEnum.VerificadaYRechazada) estado.color = new Color32(0, 170, 80, 255); //RECHAZADA
    }

    /// <summary>
    /// Cached data and rows are cleared before returning to the calling panel.
    /// </summary>
    public void btnBack_click()
    {
        clearMemory();
        pnlActual.SetActive(false);
        pnlCaller.SetActive(true);
    }

    //************************************************************************************************************************
    private void desdeFechaEndEdit()
    {
        // Adds slashes to an eight-character entry, so ddMMyyyy becomes dd/MM/yyyy. Other lengths
        // are left as typed for validateFields to judge.
        string fecha = txtFechaDesde.text.Trim();
        if (fecha.Length == 8) txtFechaDesde.text = fecha.Substring(0, 2) + "/" + fecha.Substring(2, 2) + "/" + fecha.Substring(4, 4);
    }

    private void hastaFechaEndEdit()
    {
        // Same reformatting for the upper date bound.
        string fecha = txtFechaHasta.text.Trim();
        if (fecha.Length == 8) txtFechaHasta.text = fecha.Substring(0, 2) + "/" + fecha.Substring(2, 2) + "/" + fecha.Substring(4, 4);
    }

    /// <summary>
    /// Clears only the four text filters; loadCombos resets the dropdowns separately.
    /// </summary>
    private void clearAll()
    {
        GameObject.Find("MainScreen").GetComponent<menuControl>()._scriptActual = this; //Para que el boton back sepa que script manejar
        txtFechaDesde.text = "";
        txtFechaHasta.text = "";
        txtNroOrdenDesde.text = "";
        txtNroOrdenHasta.text = "";
    }

    /// <summary>
    /// Destroys every row object and empties the list; the null check covers calls made before
    /// Start has created _rows.
    /// </summary>
    private void clearGrid()
    {
        if (_rows != null)
        {
            for (int i = 0; i < _rows.Count; i++)
            {
                GameObject.Destroy(_rows[i]);
            }
            _rows.Clear();
        }
    }

    private void loadCombos()
    {
        // Each dropdown starts empty with id -1. Entity and doctor are made editable again because
        // the role checks below may have locked them for an earlier user.
        uiddEntidad.setText("");
        uiddEntidad.setId(-1);
        uiddEntidad.setInteractable();
        uiddMedico.setText("");
        uiddMedico.setId(-1);
        uiddMedico.setInteractable();
        uiddObraSocial.setText("");
        uiddObraSocial.setId(-1);

        // Entity and doctor users are pinned to their own id and cannot change it, so every search
        // they send carries that id.
        if (_auth.isEntidad())
        {
            uiddEntidad.setText(_auth.nombre());
            uiddEntidad.setId(_auth.getLoginInfo().idEntidad);
            uiddEntidad.setNotInteractable();
        }
        if (_auth.isMedico())
        {
            uiddMedico.setText(_auth.nombre());
            uiddMedico.setId(_auth.getLoginInfo().idMedico);
            uiddMedico.setNotInteractable();
        }

        // The state list arrives in estadoTransacciones_Ok, which also shows this panel.
        restAccess.POST("/EstadoTransacciones", null, estadoTransacciones_Ok, null);
    }

    /// <summary>
    /// Builds grid row i from the row template. Rows are spaced 60 units apart, matching the
    /// content height set in ordenes_Ok; row 3, for example, sits at y -180.
    /// </summary>
    private void AddRow(int i, ordenResult ordenResult)
    {
        GameObject row = GameObject.Instantiate(this.row);
        row.transform.SetParent(pnlContainer.transform);
        // SetParent keeps the world transform by default, so the local scale is reset to 1
        // afterwards.
        row.transform.localScale = new Vector3(1, 1, 1);
        RectTransform rct = row.GetComponent<RectTransform>();
        rct.anchoredPosition = new Vector2(0f, -60 * i);
        // A zero right offset stretches the row to the container's right edge.
        rct.offsetMax = new Vector2(0, rct.offsetMax.y);
        // fecha is read as yyyyMMdd and hora as HHmm, and both are shown as dd/MM/yy HH:mm. For
        // example, hora 0930 gives 09:30, and the year keeps only its last two digits.
        string fecha = ordenResult.fecha.Substring(6, 2) + "/" + ordenResult.fecha.Substring(4, 2) + "/" + ordenResult.fecha.Substring(2, 2) +
                       " " + ordenResult.hora.Substring(0, 2) + ":" + ordenResult.hora.Substring(2, 2);
        rct.Find("FechaHora").GetComponent<Text>().text = fecha;
        rct.Find("NroAutorizacion").GetComponent<Text>().text = ordenResult.nroAutorizacionInterno;
        rct.Find("MedicoEfector").GetComponent<Text>().text = ordenResult.medicoEfector.apellido + ", " + ordenResult.medicoEfector.nombre;
        rct.Find("ObraSocial").GetComponent<Text>().text = ordenResult.afiliado.obraSocial.nombre;
        Text estado = rct.Find("Estado").GetComponent<Text>();
        // Orders flagged desdeApi get an Ingreso API suffix in an 11-point font.
        if (ordenResult.desdeApi)
        {
            estado.fontSize = 11;
            estado.text = ordenResult.estadoTransaccion.descripcionEstadoTransaccion + " - Ingreso API";
        }
        else
            estado.text = ordenResult.estadoTransaccion.descripcionEstadoTransaccion;

        // Same colour rules as UpdateGrilla.
        if (ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.OrdenVerificadaSinImagenes) estado.color = Color.gray;
        if (ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.ImagenesCargadas) estado.color = Color.blue;
        if (ordenResult.estadoTransaccion.id == 2 || ordenResult.estadoTransaccion.id > 3 && ordenResult.estadoTransaccion.id != (int)estadoTransaccionEnum.ImagenesCargadas) estado.color = Color.red;
        if (ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.VerificadaYRechazada) estado.color = new Color32(0, 170, 80, 255); //RECHAZADA
        // Copies i into a local that the button lambda captures, so each row opens its own
        // position in the result list.
        int index = i;
        rct.Find("FilaSelected/Edit").GetComponent<Button>().onClick.AddListener(() => { btnSeleccionarOrden_click(index); });
        _rows.Add(row);
    }

    /// <summary>
    /// Checks each non-empty date against exact dd/MM/yyyy in the invariant culture and paints its
    /// label red or black. Both fields are checked in one pass, so both labels update; empty dates
    /// pass.
    /// </summary>
    bool validateFields()
    {
        bool ret = true;

        if (txtFechaDesde.text != "")
        {
            DateTime dt;
            if (!DateTime.TryParseExact(txtFechaDesde.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                lblFechaDesde.color = Color.red;
                ret = false;
            }
            else
            {
                lblFechaDesde.color = Color.black;
            }
        }
        if (txtFechaHasta.text != "")
        {
            DateTime dt;
            if (!DateTime.TryParseExact(txtFechaHasta.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                lblFechaHasta.color = Color.red;
                ret = false;
            }
            else
            {
                lblFechaHasta.color = Color.black;
            }
        }

        return ret;
    }

    //************************************************************************************************************************
    //callbacks
    private void estadoTransacciones_Ok(string results)
    {
        _estadoTransaccionesListResult = JsonConvert.DeserializeObject<estadoTransaccionesListResult>(results);

        // Options are rebuilt from scratch: five fixed groupings at indices 0-4, then server
        // states with id 3, 4 or 5, and finally REVISAR OBSERVACIONES. This order is what the
        // switch in btnBuscar_click relies on.
        cboEstado.options.Clear();
        cboEstado.options.Add(new Dropdown.OptionData("TODOS"));
        cboEstado.options.Add(new Dropdown.OptionData("TODOS LOS RECHAZOS"));
        cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE SIN IMAGEN"));
        cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE CON IMAGEN"));
        cboEstado.options.Add(new Dropdown.OptionData("TODOS LOS PENDIENTES"));
        // On an error code or an empty list, only the fixed options and REVISAR OBSERVACIONES are
        // offered.
        if (_estadoTransaccionesListResult.ErrorCode == 0 && _estadoTransaccionesListResult.estadoTransacciones != null && _estadoTransaccionesListResult.estadoTransacciones.Count > 0)
        {
            for (int i = 0; i < _estadoTransaccionesListResult.estadoTransacciones.Count; i++)
            {
                if (_estadoTransaccionesListResult.estadoTransacciones[i].id > 2 && _estadoTransaccionesListResult.estadoTransacciones[i].id < 6)
                {
                    cboEstado.options.Add(new Dropdown.OptionData(_estadoTransaccionesListResult.estadoTransacciones[i].descripcionEstadoTransaccion));
                }
            }
        }
        cboEstado.options.Add(new Dropdown.OptionData("REVISAR OBSERVACIONES"));
        cboEstado.value = 0;
        cboEstado.RefreshShownValue();

        // The panel swap happens only here, once the states have arrived, and focus then goes to
        // the first date field.
        pnlCaller.SetActive(false);
        pnlActual.SetActive(true);

        txtFechaDesde.Select();
        txtFechaDesde.ActivateInputField();
    }

    /// <summary>
    /// Old rows are cleared first, so a new page or search never mixes with the previous results.
    /// </summary>
    private void ordenes_Ok(string results)
    {
        clearGrid();

        _ordenesListResult = JsonConvert.DeserializeObject<ordenesListResult>(results);

        // On an error code or a null list, the grid stays empty but the panel is still shown.
        if (_ordenesListResult.ErrorCode == 0 && _ordenesListResult.ordenes != null)
        {
            int rowsCount = _ordenesListResult.ordenes.Count;
            RectTransform content = pnlContainer.GetComponent<RectTransform>();
            // Content height is 60 per row, so the scroll area covers every row that AddRow
            // places.
            content.sizeDelta = new Vector2(content.sizeDelta.x, rowsCount * 60);
            for (int i = 0; i < _ordenesListResult.ordenes.Count; i++)
            {
                // States above 6 are relabeled in the stored data itself, so later reads of this
                // list also see the new text.
                if (_ordenesListResult.ordenes[i].estadoTransaccion.id > 6)
                {
                    _ordenesListResult.ordenes[i].estadoTransaccion.descripcionEstadoTransaccion = "REVISAR OBSERVACIONES";
                }
                AddRow(i, _ordenesListResult.ordenes[i]);
            }
        }

        pnlCaller.SetActive(false);
        pnlActual.SetActive(true);
    }
}
