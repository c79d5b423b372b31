/*
 * Drives a Unity screen that filters orders, previews them grouped by obra social, writes the
 * matching orders to a fixed-width text file on the desktop, and lists past exports. Every server
 * call goes through RESTAccess.POST with a callback, so each step is split across a pair of
 * methods: EnterForm leads to loadCombos, then estadoTransacciones_Ok, then exportaciones_Ok,
 * which fills the history grid. btnBuscar_click stores the filters in two parallel field sets
 * (display text and record values) and serializes them into _jsonOrdenes; exportacionResumen_Ok
 * shows the summary from the first set. btnExportar_click reuses _jsonOrdenes through ordenes_Ok,
 * exportacionAdd_Ok and setExported_ok, so a search must come before an export.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.IO;
using System;
using System.Globalization;

/// <summary>
/// The Inspector fields below are wired to the scene, while the private fields carry state between
/// a search, its summary callback and the export chain that follows.
/// </summary>
public class ExportacionNew : MonoBehaviour, IClearMemory
{
    /// <summary>
    /// Last deserialized server replies, kept until clearMemory drops them; the estados list is
    /// also read by btnBuscar_click to resolve dropdown entries by their text.
    /// </summary>
    private exportacionesResumenListResult _exportacionesResumenListResult;
    private exportacionesListResult _exportacionesListResult;
    private ordenesExportListResult _ordenesListResult;
    private estadoTransaccionesListResult _estadoTransaccionesListResult;
    /// <summary>
    /// Row instances created from the prefabs, tracked so the clearGrid methods can destroy them
    /// before a grid is rebuilt.
    /// </summary>
    private List<GameObject> _rowsExportacion;
    private List<GameObject> _rowsResumen;
    private RESTAccess restAccess;
    private Authentication _auth;
    /// <summary>
    /// Human-readable copies of the current filters, with "N/A" for unset ones, shown in the
    /// summary header by exportacionResumen_Ok.
    /// </summary>
    private string _infoDesdeOrden;
    private string _infoHastaOrden;
    private string _infoDesdeFecha;
    private string _infoHastaFecha;
    private string _infoEstado;
    private string _infoEntidad;
    private string _infoMedico;
    private string _infoObraSocial;
    /// <summary>
    /// Values for the export record built in ordenes_Ok: -1 marks an unset id or order number, and
    /// the date fields hold yyyyMMdd text or the sentinels "00000000" and "99999999".
    /// </summary>
    private long _exportDesdeOrden;
    private long _exportHastaOrden;
    private string _exportDesdeFecha;
    private string _exportHastaFecha;
    private int _exportEstado;
    private int _exportEntidad;
    private int _exportMedico;
    private int _exportObraSocial;
    /// <summary>
    /// Sum of the summary row counts from the last search, sent as cantidadOrdenes when the export
    /// is recorded.
    /// </summary>
    private int _exportCantidad;
    /// <summary>
    /// Serialized ordenBusqueda from the last search, posted again unchanged to /OrdenesExport and
    /// /OrdenesSetExported so the export and the marking cover the same filter.
    /// </summary>
    private string _jsonOrdenes;
    /// <summary>
    /// Set in ordenes_Ok when the file is written and echoed to the user in setExported_ok.
    /// </summary>
    private string _fileName;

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
    public GameObject pnlComienzo;
    public GameObject pnlFinal;
    public GameObject pnlDatosExportacion;
    public GameObject pnlCaller;
    public GameObject pnlContainerExportaciones;
    public GameObject pnlContainerResumen;
    public GameObject prefabExportacion;
    public GameObject prefabResumen;
    public Text mensajeArchivo;
    public GameObject containerDatosExportacion;
    
    // Start is called before the first frame update
    void Start()
    {
        // Both components are looked up on the MainScreen object by name, so the scene must
        // contain it before this Start runs.
        restAccess = GameObject.Find("MainScreen").GetComponent<RESTAccess>();
        _auth = GameObject.Find("MainScreen").GetComponent<Authentication>();

        _rowsExportacion = new List<GameObject>();
        _rowsResumen = new List<GameObject>();

        // Reformats typed dates once editing ends, so that validateFields sees the dd/MM/yyyy
        // form.
        txtFechaDesde.onEndEdit.AddListener(delegate { this.desdeFechaEndEdit(); });
        txtFechaHasta.onEndEdit.AddListener(delegate { this.hastaFechaEndEdit(); });
    }

    /// <summary>
    /// Hides every panel, then reloads the combos; the screen itself becomes visible only later,
    /// when exportaciones_Ok activates pnlActual after two server replies.
    /// </summary>
    public void EnterForm()
    {
        this.pnlComienzo.SetActive(false);
        this.pnlFinal.SetActive(false);
        this.pnlDatosExportacion.SetActive(false);
        this.pnlActual.SetActive(false);
        this.uiddEntidad.setText("");
        this.uiddMedico.setText("");
        this.uiddObraSocial.setText("");
        this.clearAll();
        this.loadCombos();
    }

    #region IClearMemory implementation

    /// <summary>
    /// Drops cached replies and destroys all grid rows; the search filters and the _export fields
    /// are left as they are.
    /// </summary>
    public void clearMemory()
    {
        _ordenesListResult = null;
        _exportacionesListResult = null;
        _exportacionesResumenListResult = null;
        _estadoTransaccionesListResult = null;
        this.clearGridExportacion();
        this.clearGridResumen();
    }

    #endregion

    /// <summary>
    /// Runs only if both dates are empty or valid; otherwise validateFields has already coloured
    /// the offending label red and nothing is sent.
    /// </summary>
    public void btnBuscar_click()
    {
        if (this.validateFields())
        {
            string desdeFecha = this.txtFechaDesde.text.Trim();
            string hastaFecha = this.txtFechaHasta.text.Trim();
            
            if (desdeFecha != "")
            {
                this._infoDesdeFecha = desdeFecha;
                // Reorders dd/MM/yyyy into yyyyMMdd, e.g. "05/03/2024" gives "2024" + "03" + "05"
                // = "20240305", so the date strings compare in date order.
                desdeFecha = desdeFecha.Substring(6,4) + desdeFecha.Substring(3,2) + desdeFecha.Substring(0,2);
                this._exportDesdeFecha = desdeFecha;
            }
            else
            {
                // An empty start date becomes the lowest string sentinel, and AddRowExportacion
                // turns this value back into "N/A".
                desdeFecha = "00000000";
                this._exportDesdeFecha = desdeFecha;
                this._infoDesdeFecha = "N/A";
            }

            if (hastaFecha != "")
            {
                this._infoHastaFecha = hastaFecha;
                hastaFecha = hastaFecha.Substring(6, 4) + hastaFecha.Substring(3, 2) + hastaFecha.Substring(0, 2);
                this._exportHastaFecha = hastaFecha;
            }
            else
            {
                // An empty end date becomes the highest string sentinel, matched again in
                // AddRowExportacion.
                hastaFecha = "99999999";
                this._exportHastaFecha = hastaFecha;
                this._infoHastaFecha = "N/A";
            }

            ordenBusqueda ob = new ordenBusqueda();
            ob.fechaDesde = desdeFecha;
            ob.fechaHasta = hastaFecha;
            
            // A UIDropDownSearch id of -1 means no selection; that -1 is passed on unchanged as
            // the "any" value.
            if (this.uiddEntidad.getId() != -1)
            {
                ob.idEntidad = this.uiddEntidad.getId();
                this._infoEntidad = this.uiddEntidad.getText();
                this._exportEntidad = ob.idEntidad;
            }
            else
            {
                ob.idEntidad = -1;
                this._infoEntidad = "N/A";
                this._exportEntidad = -1;
            }

            // Indexes 0 to 6 map to fixed ids no matter what the option text is; higher indexes
            // are server-provided states and are resolved by matching the option text in the
            // cached estados list.
            switch (this.cboEstado.value)
            {
                case 0: ob.idEstadoTransaccion = -1; break;
                case 1: ob.idEstadoTransaccion = -2; break;
                case 2: ob.idEstadoTransaccion = (int)estadoTransaccionEnum.OrdenVerificadaSinImagenes; break;
                case 3: ob.idEstadoTransaccion = (int)estadoTransaccionEnum.ImagenesCargadas; break;
                case 4: ob.idEstadoTransaccion = -3; break;
                case 5: ob.idEstadoTransaccion = (int)estadoTransaccionEnum.VerificadaYRechazada; break;
                case 6: ob.idEstadoTransaccion = 4; break;
                default: ob.idEstadoTransaccion = _estadoTransaccionesListResult.estadoTransacciones.Find(e => e.descripcionEstadoTransaccion == this.cboEstado.options[this.cboEstado.value].text).id; break;
            }

            this._exportEstado = ob.idEstadoTransaccion;
            // The display text is taken from the caption, so it follows whatever option is shown,
            // including server-provided ones.
            this._infoEstado = this.cboEstado.captionText.text;
            
            if (this.uiddMedico.getId() != -1)
            {
                ob.idMedicoEfector = uiddMedico.getId();
                this._infoMedico = this.uiddMedico.getText();
                this._exportMedico = ob.idMedicoEfector;
            }
            else
            {
                ob.idMedicoEfector = -1;
                this._infoMedico = "N/A";
                this._exportMedico = -1;
            }
            
            if (this.uiddObraSocial.getId() != -1)
            {
                ob.idObraSocial = uiddObraSocial.getId();
                this._infoObraSocial = this.uiddObraSocial.getText();
                this._exportObraSocial = ob.idObraSocial;
            }
            else
            {
                ob.idObraSocial = -1;
                this._exportObraSocial = -1;
                this._infoObraSocial = "N/A";
            }

            string nroDesde = this.txtNroOrdenDesde.text;

            // A non-numeric entry such as "12a" makes long.Parse throw, and the filter falls back
            // to -1 as if the box were empty.
            if (nroDesde != "")
            {
                long nroOrd = -1;

                try
                {
                    nroOrd = long.Parse(nroDesde);
                    this._infoDesdeOrden = nroDesde;
                    this._exportDesdeOrden = nroOrd;
                }
                catch (Exception)
                {
                    nroOrd = -1;
                    this._exportDesdeOrden = -1;
                    this._infoDesdeOrden = "N/A";
                }

                // The number is sent as text; an unparsable entry is sent as "-1".
                ob.nroOrdenDesde = nroOrd.ToString();
            }
            else
            {
                ob.nroOrdenDesde = "-1";
                this._infoDesdeOrden = "N/A";
                this._exportDesdeOrden = -1;
            }

            string nroHasta = this.txtNroOrdenHasta.text;

            if (nroHasta != "")
            {
                long nroOrd = -1;

                try
                {
                    nroOrd = long.Parse(nroHasta);
                    this._infoHastaOrden = nroHasta;
                    this._exportHastaOrden = nroOrd;
                }
                catch (Exception)
                {
                    nroOrd = -1;
                    this._infoHastaOrden = "N/A";
                    this._exportHastaOrden = -1;
                }

                ob.nroOrdenHasta = nroOrd.ToString();
            }
            else
            {
                ob.nroOrdenHasta = "-1";
                this._infoHastaOrden = "N/A";
                this._exportHastaOrden = -1;
            }
                        
            // Kept in a field because the export and the marking step post this same JSON again.
            this._jsonOrdenes = JsonConvert.SerializeObject(ob);
            this.restAccess.POST("/OrdenesExportResumen", this._jsonOrdenes, this.exportacionResumen_Ok);
        }
    }

    /// <summary>
    /// Relies on a prior search: _jsonOrdenes and _exportCantidad come from btnBuscar_click and its
    /// summary callback. pnlComienzo stays visible until ordenes_Ok or setExported_ok hides it.
    /// </summary>
    public void btnExportar_click()
    {
        this.pnlComienzo.SetActive(true);
        this.restAccess.POST("/OrdenesExport", this._jsonOrdenes, this.ordenes_Ok);
    }

    /// <summary>
    /// Clears the text boxes and resets the combos; the reload also refetches the history and shows
    /// the screen again with the summary panel hidden.
    /// </summary>
    public void btnCancelarExportacion_click()
    {
        this.clearAll();
        this.loadCombos();
    }

    /// <summary>
    /// Frees cached data and rows, hides every panel of this screen and shows pnlCaller again.
    /// </summary>
    public void btnBack_click()
    {
        this.clearMemory();
        this.pnlActual.SetActive(false);
        this.pnlComienzo.SetActive(false);
        this.pnlFinal.SetActive(false);
        this.pnlDatosExportacion.SetActive(false);
        this.pnlCaller.SetActive(true);
    }

    /// <summary>
    /// Turns eight typed digits into a slashed date, e.g. "05032024" becomes "05/03/2024"; any
    /// other length is left for validateFields to judge.
    /// </summary>
    private void desdeFechaEndEdit()
    {
        string desdeFecha = this.txtFechaDesde.text.Trim();

        if (desdeFecha.Length == 8)
        {
            this.txtFechaDesde.text = desdeFecha.Substring(0, 2) + "/" + desdeFecha.Substring(2, 2) + "/" + desdeFecha.Substring(4, 4);
        }
    }

    private void hastaFechaEndEdit()
    {
        string hastaFecha = this.txtFechaHasta.text.Trim();

        if (hastaFecha.Length == 8)
        {
            this.txtFechaHasta.text = hastaFecha.Substring(0, 2) + "/" + hastaFecha.Substring(2, 2) + "/" + hastaFecha.Substring(4, 4);
        }
    }

    /// <summary>
    /// Sets this component as _scriptActual on the menuControl found on MainScreen, then empties
    /// the four filter boxes.
    /// </summary>
    private void clearAll()
    {
        GameObject.Find("MainScreen").GetComponent<menuControl>()._scriptActual = this;
        this.txtFechaDesde.text = "";
        this.txtFechaHasta.text = "";
        this.txtNroOrdenDesde.text= "";
        this.txtNroOrdenHasta.text = "";
    }

    private void clearGridExportacion()
    {
        if (_rowsExportacion != null)
        {
            for (int i = 0; i < _rowsExportacion.Count; i++)
            {
                Destroy(_rowsExportacion[i]);
            }

            _rowsExportacion.Clear();
        }
    }

    private void clearGridResumen()
    {
        if (_rowsResumen != null)
        {
            for (int i = 0; i < _rowsResumen.Count; i++)
            {
                Destroy(_rowsResumen[i]);
            }

            _rowsResumen.Clear();
        }
    }

    /// <summary>
    /// Clears all three pickers, then fixes the entity or medic picker to the logged-in user when
    /// the account is of that kind, so such a user cannot search outside their own scope.
    /// </summary>
    private void loadCombos()
    {
        this.uiddEntidad.setText("");
        this.uiddEntidad.setId(-1);
        this.uiddEntidad.setInteractable();
        this.uiddMedico.setText("");
        this.uiddMedico.setId(-1);
        this.uiddMedico.setInteractable();
        this.uiddObraSocial.setText("");
        this.uiddObraSocial.setId(-1);

        if (this._auth.isEntidad())
        {
            this.uiddEntidad.setText(this._auth.nombre());
            this.uiddEntidad.setId(this._auth.getLoginInfo().idEntidad);
            this.uiddEntidad.setNotInteractable();
        }

        if (this._auth.isMedico())
        {
            this.uiddMedico.setText(this._auth.nombre());
            this.uiddMedico.setId(this._auth.getLoginInfo().idMedico);
            this.uiddMedico.setNotInteractable();
        }
        
        // The estados request starts the load chain that ends with the history grid being shown.
        this.restAccess.POST("/EstadoTransacciones", null, this.estadoTransacciones_Ok);
    }

    /// <summary>
    /// Places row i 43 units below the previous one, e.g. i = 3 gives y = -129, matching the
    /// container height of count * 43 set by the caller.
    /// </summary>
    private void AddRowResumen(int i, exportacionResumen exportacionResumen)
    {
        GameObject newRow = Instantiate(prefabResumen);

        newRow.transform.SetParent(pnlContainerResumen.transform);
        newRow.transform.localScale = new Vector3(1, 1, 1);

        RectTransform myRectTransform = newRow.GetComponent<RectTransform>();
        myRectTransform.anchoredPosition = new Vector2(0, -43 * i);
        // Setting offsetMax.x to 0 pins the row's right edge to the container, keeping its top
        // offset.
        myRectTransform.offsetMax = new Vector2(0, myRectTransform.offsetMax.y);
                
        Text txtObraSocial = myRectTransform.Find("lblObraSocial").GetComponent<Text>();
        Text txtCantidad = myRectTransform.Find("lblCantidad").GetComponent<Text>();

        txtObraSocial.text = exportacionResumen.obraSocial.nombre;
        txtCantidad.text = exportacionResumen.cantidad.ToString();

        _rowsResumen.Add(newRow);
    }

    /// <summary>
    /// Uses the same layout as AddRowResumen with a 190-unit step, and maps each unset filter of a
    /// past export back to "N/A".
    /// </summary>
    private void AddRowExportacion(int i, exportacion exportacion)
    {
        GameObject newRow = Instantiate(prefabExportacion);

        newRow.transform.SetParent(pnlContainerExportaciones.transform);
        newRow.transform.localScale = new Vector3(1, 1, 1);

        RectTransform myRectTransform = newRow.GetComponent<RectTransform>();
        myRectTransform.anchoredPosition = new Vector2(0, -190 * i);
        myRectTransform.offsetMax = new Vector2(0, myRectTransform.offsetMax.y);

        Text txtFechaHora = myRectTransform.Find("txtFechaHora").GetComponent<Text>();

        // The server timestamp must be exactly yyyyMMddHHmm, e.g. "202403051430" shows as
        // "05/03/2024 14:30"; any other shape makes ParseExact throw.
        DateTime dateValue = DateTime.ParseExact(exportacion.fechaHora, "yyyyMMddHHmm", CultureInfo.InvariantCulture);
        txtFechaHora.text = dateValue.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);

        Text txtUsuario = myRectTransform.Find("txtUsuario").GetComponent<Text>();
        txtUsuario.text = exportacion.login.usuario;

        Text txtNroOrdenDesde = myRectTransform.Find("txtNroOrdenDesde").GetComponent<Text>();
        Text txtNroOrdenHasta = myRectTransform.Find("txtNroOrdenHasta").GetComponent<Text>();
        Text txtCantidad = myRectTransform.Find("txtCantidad").GetComponent<Text>();

        // -1 is the stored marker for an unset order-number bound.
        if (exportacion.ordenDesde == -1)
        {
            txtNroOrdenDesde.text = "N/A";
        }
        else
        {
            txtNroOrdenDesde.text = exportacion.ordenDesde.ToString();
        }

        if (exportacion.ordenHasta == -1)
        {
            txtNroOrdenHasta.text = "N/A";
        }
        else
        {
            txtNroOrdenHasta.text = exportacion.ordenHasta.ToString();
        }
        
        txtCantidad.text = exportacion.cantidadOrdenes.ToString();

        Text txtDesdeFecha = myRectTransform.Find("txtDesdeFecha").GetComponent<Text>();
        Text txtHastaFecha = myRectTransform.Find("txtHastaFecha").GetComponent<Text>();
        

        // The date sentinels written by btnBuscar_click are recognised here before parsing, since
        // they are not real dates.
        if (exportacion.fechaDesde == "00000000")
        {
            txtDesdeFecha.text = "N/A";
        }
        else
        {
            dateValue = DateTime.ParseExact(exportacion.fechaDesde, "yyyyMMdd", CultureInfo.InvariantCulture);
            txtDesdeFecha.text = dateValue.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        if (exportacion.fechaHasta == "99999999")
        {
            txtHastaFecha.text = "N/A";
        }
        else
        {
            dateValue = DateTime.ParseExact(exportacion.fechaHasta, "yyyyMMdd", CultureInfo.InvariantCulture);
            txtHastaFecha.text = dateValue.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        Text txtEstado = myRectTransform.Find("txtEstado").GetComponent<Text>();
        Text txtEntidad = myRectTransform.Find("txtEntidad").GetComponent<Text>();
        Text txtMedico = myRectTransform.Find("txtMedico").GetComponent<Text>();
        Text txtObraSocial = myRectTransform.Find("txtObraSocial").GetComponent<Text>();
        
        // Filters that were unset are sent without these objects in ordenes_Ok, so a null here
        // means "any".
        if (exportacion.estadoTransaccion != null)
        {
            txtEstado.text = exportacion.estadoTransaccion.descripcionEstadoTransaccion;
        }
        else
        {
            txtEstado.text = "N/A";
        }

        if (exportacion.entidad != null)
        {
            txtEntidad.text = exportacion.entidad.razonSocial;
        }
        else
        {
            txtEntidad.text = "N/A";
        }

        if (exportacion.medicoEfector != null)
        {
            txtMedico.text = exportacion.medicoEfector.apellido + ", " + exportacion.medicoEfector.nombre;
        }
        else
        {
            txtMedico.text = "N/A";
        }

        if (exportacion.obraSocial != null)
        {
            txtObraSocial.text = exportacion.obraSocial.nombre;
        }
        else
        {
            txtObraSocial.text = "N/A";
        }

        _rowsExportacion.Add(newRow);
    }

    /// <summary>
    /// Only non-empty fields are checked, and each needs the exact dd/MM/yyyy form; a valid field
    /// resets its label to black, while an empty one leaves the label colour unchanged.
    /// </summary>
    private bool validateFields()
    {
        DateTime dateValue;
        bool allOk = true;

        if (this.txtFechaDesde.text != "")
        {
            if (!DateTime.TryParseExact(this.txtFechaDesde.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
            {
                this.lblFechaDesde.color = Color.red;
                allOk = false;
            }
            else
            {
                this.lblFechaDesde.color = Color.black;
            }
        }

        if (this.txtFechaHasta.text != "")
        {
            if (!DateTime.TryParseExact(this.txtFechaHasta.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
            {
                this.lblFechaHasta.color = Color.red;
                allOk = false;
            }
            else
            {
                this.lblFechaHasta.color = Color.black;
            }
        }

        return allOk;
    }

    /// <summary>
    /// Rebuilds the state dropdown as five fixed entries followed by server states whose id is
    /// above 2 and is not ImagenesCargadas, then requests the export history.
    /// </summary>
    private void estadoTransacciones_Ok(string results)
    {
        this._estadoTransaccionesListResult = JsonConvert.DeserializeObject<estadoTransaccionesListResult>(results);
        this.cboEstado.options.Clear();

        this.cboEstado.options.Add(new Dropdown.OptionData("TODOS"));
        this.cboEstado.options.Add(new Dropdown.OptionData("TODOS LOS RECHAZOS"));
        this.cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE SIN IMAGEN"));
        this.cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE CON IMAGEN"));
        this.cboEstado.options.Add(new Dropdown.OptionData("TODOS LOS PENDIENTES"));

        if (this._estadoTransaccionesListResult.ErrorCode == 0 && this._estadoTransaccionesListResult.estadoTransacciones != null && this._estadoTransaccionesListResult.estadoTransacciones.Count > 0)
        {
            for (int i = 0; i < this._estadoTransaccionesListResult.estadoTransacciones.Count; i++)
            {
                if (this._estadoTransaccionesListResult.estadoTransacciones[i].id > 2 && this._estadoTransaccionesListResult.estadoTransacciones[i].id != (int)estadoTransaccionEnum.ImagenesCargadas)
                {
                    this.cboEstado.options.Add(new Dropdown.OptionData(this._estadoTransaccionesListResult.estadoTransacciones[i].descripcionEstadoTransaccion));
                }
            }
        }

        // Preselects index 5; the switch in btnBuscar_click maps index 5 to VerificadaYRechazada
        // whatever text is shown there.
        this.cboEstado.value = 5;
        this.cboEstado.RefreshShownValue();

        // Empty date bounds are sent for the history request.
        string jsonExportaciones = JsonConvert.SerializeObject(new exportacionBusquedaRequest() { fechaDesde = "", fechaHasta = "" });
        this.restAccess.POST("/Exportaciones", jsonExportaciones, this.exportaciones_Ok);
    }
    /// <summary>
    /// Fills the summary header from the _info fields of the last search, rebuilds the
    /// per-obra-social grid and shows the total.
    /// </summary>
    private void exportacionResumen_Ok(string results)
    {
        RectTransform myRectTransform = this.containerDatosExportacion.GetComponent<RectTransform>();

        Text lblFechaHora = myRectTransform.Find("txtFechaHora").GetComponent<Text>();
        Text txtDesdeFecha = myRectTransform.Find("txtDesdeFecha").GetComponent<Text>();
        Text txtHastaFecha = myRectTransform.Find("txtHastaFecha").GetComponent<Text>();
        Text txtNroOrdenDesde = myRectTransform.Find("txtNroOrdenDesde").GetComponent<Text>();
        Text txtNroOrdenHasta = myRectTransform.Find("txtNroOrdenHasta").GetComponent<Text>();
        Text txtEntidad = myRectTransform.Find("txtEntidad").GetComponent<Text>();
        Text txtMedico = myRectTransform.Find("txtMedico").GetComponent<Text>();
        Text txtEstado = myRectTransform.Find("txtEstado").GetComponent<Text>();
        Text txtObraSocial = myRectTransform.Find("txtObraSocial").GetComponent<Text>();
        Text txtUsuario = myRectTransform.Find("txtUsuario").GetComponent<Text>();
        
        // The header shows the local time of the preview, not a server time.
        lblFechaHora.text = DateTime.Now.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
        txtDesdeFecha.text = _infoDesdeFecha;
        txtHastaFecha.text = _infoHastaFecha;
        txtNroOrdenDesde.text = _infoDesdeOrden;
        txtNroOrdenHasta.text = _infoHastaOrden;
        txtEntidad.text = _infoEntidad;
        txtMedico.text = _infoMedico;
        txtEstado.text = _infoEstado;
        txtObraSocial.text = _infoObraSocial;
        txtUsuario.text = _auth.nombre();

        this.clearGridResumen();

        this._exportacionesResumenListResult = JsonConvert.DeserializeObject<exportacionesResumenListResult>(results);
        int total = 0;
        // On an error code or a null list no rows are built and the total shown stays 0.
        if (this._exportacionesResumenListResult.ErrorCode == 0 && this._exportacionesResumenListResult.exportacionesResumen != null)
        {
            int cantidad = this._exportacionesResumenListResult.exportacionesResumen.Count;

            RectTransform myRectTransform2 = pnlContainerResumen.GetComponent<RectTransform>();
            myRectTransform2.sizeDelta = new Vector2(myRectTransform2.sizeDelta.x, cantidad * 43);

            for (int j = 0; j < this._exportacionesResumenListResult.exportacionesResumen.Count; j++)
            {
                this.AddRowResumen(j, this._exportacionesResumenListResult.exportacionesResumen[j]);
                // Each summary row's cantidad is added up, e.g. rows of 4 and 7 show 11, and that
                // sum becomes _exportCantidad.
                total += this._exportacionesResumenListResult.exportacionesResumen[j].cantidad;
            }

            
        }

        Text txtCantidad = myRectTransform.Find("txtCantidad").GetComponent<Text>();
        txtCantidad.text = total.ToString();

        this._exportCantidad = total;
        this.pnlDatosExportacion.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the history grid, then switches from the caller panel to this screen and puts focus
    /// on the start date.
    /// </summary>
    private void exportaciones_Ok(string results)
    {
        clearGridExportacion();

        this._exportacionesListResult = JsonConvert.DeserializeObject<exportacionesListResult>(results);

        if (this._exportacionesListResult.ErrorCode == 0 && this._exportacionesListResult.exportaciones != null)
        {
            int cantidad = this._exportacionesListResult.exportaciones.Count;
                        
            RectTransform myRectTransform = pnlContainerExportaciones.GetComponent<RectTransform>();
            // The container height grows by 190 per export so that the scroll area fits every row.
            myRectTransform.sizeDelta = new Vector2(myRectTransform.sizeDelta.x, cantidad * 190);

            for (int i = 0; i < this._exportacionesListResult.exportaciones.Count; i++)
            {
                this.AddRowExportacion(i, this._exportacionesListResult.exportaciones[i]);
            }
        }

        this.pnlCaller.SetActive(false);
        this.pnlActual.SetActive(true);
        this.pnlComienzo.SetActive(false);
        this.pnlFinal.SetActive(false);
        this.pnlDatosExportacion.SetActive(false);

        this.txtFechaDesde.Select();
        this.txtFechaDesde.ActivateInputField();
    }
    /// <summary>
    /// Writes one fixed-width line per order when the query succeeds, then records the export; on
    /// an error code it only shows the server message. This screen is made visible in either case.
    /// </summary>
    private void ordenes_Ok(string results)
    {
        this._ordenesListResult = JsonConvert.DeserializeObject<ordenesExportListResult>(results);

        if (this._ordenesListResult.ErrorCode == 0)
        {
            if (this._ordenesListResult.ordenes != null)
            {
                string desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

                // The name carries the current date as ddMMyy, so all exports on one day go to the
                // same file.
                this._fileName = "PREAMB0037." + DateTime.Now.ToString("ddMMyy", CultureInfo.InvariantCulture);

                // Otra exportacion del mismo dia se agrega al archivo del dia, sin pisar las ordenes ya exportadas
                using (StreamWriter file = new StreamWriter(desktop + "\\" + this._fileName, true))
                {
                    for (int i = 0; i < this._ordenesListResult.ordenes.Count; i++)
                    {
                        string line = "F";
                        // Fields are padded to fixed widths, e.g. entity code "123" becomes
                        // "0000123" and a procedure code "AB" becomes "AB" followed by six spaces.
                        line += this._ordenesListResult.ordenes[i].entidad.codigoEntidad.PadLeft(7, '0');
                        // Substring(2) drops the first two characters of the barcode, and also of
                        // the order date a few fields below.
                        line += this._ordenesListResult.ordenes[i].codigoBarras.Substring(2);
                        line += "1";
                        line += this._ordenesListResult.ordenes[i].codigoPrestacion.Trim().PadRight(8, ' ');
                        line += this._ordenesListResult.ordenes[i].tipoOrden.codigoTipoOrden.Trim();
                        line += this._ordenesListResult.ordenes[i].fecha.Substring(2);
                        line += this._ordenesListResult.ordenes[i].medicoEfector.numeroMatricula.Trim().PadLeft(7, '0');
                        line += this._ordenesListResult.ordenes[i].obraSocial.codigoObraSocial.Trim().PadLeft(4, '0');
                        line += "100";
                        line += "100";
                        line += this._ordenesListResult.ordenes[i].cantidad.ToString().Trim().PadLeft(3, '0');
                        // The fee is written in hundredths with no separator, e.g. 12.5 becomes
                        // 1250 and then "00000001250".
                        line += ((long)Mathf.Round(this._ordenesListResult.ordenes[i].arancel * 100)).ToString().Trim().PadLeft(11, '0');
                        line += "          ";

                        // S or N marks a taxed order.
                        if (this._ordenesListResult.ordenes[i].gravado)
                        {
                            line += "S";
                        }
                        else
                        {
                            line += "N";
                        }

                        // Credential and affiliate order number are joined, left-padded to 16
                        // characters and cut to their first 16 when longer.
                        string nroOrden = (this._ordenesListResult.ordenes[i].afiliado.credencial.Trim() + this._ordenesListResult.ordenes[i].afiliado.nroOrden.Trim()).PadLeft(16, '0');
                        line += nroOrden.Length > 16 ? nroOrden.Substring(0, 16) : nroOrden;
                        line += this._ordenesListResult.ordenes[i].nroAutorizacionInterno.Trim().PadLeft(10, '0');
                        line += this._ordenesListResult.ordenes[i].nroPreautorizacion.Trim().PadLeft(15, '0');
                        line += this._ordenesListResult.ordenes[i].nroAutorizacionObraSocial.Trim().PadLeft(10, '0');
                        line += this._ordenesListResult.ordenes[i].afiliado.numeroDocumento.Trim().PadLeft(10, '0');
                        // Surname and first name are joined without a space, zero-padded on the
                        // left to 25 characters and cut to the first 25.
                        line += (_ordenesListResult.ordenes[i].afiliado.apellido.Trim() + _ordenesListResult.ordenes[i].afiliado.nombre.Trim()).PadLeft(25, '0').Substring(0, 25);
                        line += this.GetMatricula(_ordenesListResult.ordenes[i]);

                        file.WriteLine(line);
                        
                        
                    }
                    
                }
            }

            // This step also runs when the order list is null and no file was written; the record
            // uses the _export values stored by the last search.
            exportacion export = new exportacion();
            export.cantidadOrdenes = this._exportCantidad;

            if (this._exportEntidad != -1)
            {
                export.entidad = new entidad(this._exportEntidad);
            }

            // The state id is always sent, including its negative group values, while unset
            // entity, medic and obra social are left out.
            export.estadoTransaccion = new estadoTransaccion(this._exportEstado);
            export.fechaDesde = this._exportDesdeFecha;
            export.fechaHasta = this._exportHastaFecha;
            export.login = new login(_auth.getLoginInfo().idLogin);

            if (this._exportMedico != -1)
            {
                export.medicoEfector = new medico(this._exportMedico);
            }

            if (this._exportObraSocial != -1)
            {
                export.obraSocial = new obraSocial(this._exportObraSocial);
            }

            export.ordenDesde = this._exportDesdeOrden;
            export.ordenHasta = this._exportHastaOrden;
            string jsonExport = JsonConvert.SerializeObject(export);
            // Only after the record is added does exportacionAdd_Ok mark the orders as exported.
            this.restAccess.POST("/Exportacion/Add", jsonExport , this.exportacionAdd_Ok);
            
        }
        else
        {
            this.pnlComienzo.SetActive(false);
            this.mensajeArchivo.text = this._ordenesListResult.ErrorMessage;
            this.pnlFinal.SetActive(true);
        }

        this.pnlCaller.SetActive(false);
        this.pnlActual.SetActive(true);
    }

    /// <summary>
    /// Uses the prescribing medic's registration number when it exists and otherwise the performing
    /// medic's, trimmed and zero-padded to 7 characters, e.g. "4521" gives "0004521".
    /// </summary>
    private string GetMatricula(ordenExport orden)
    {
        string matricula = orden.medicoPrescriptor == null || orden.medicoPrescriptor.numeroMatricula == null
                ? orden.medicoEfector.numeroMatricula
                : orden.medicoPrescriptor.numeroMatricula;

        return matricula.Trim().PadLeft(7, '0');

    }

    /// <summary>
    /// Posts the same search JSON used for the export, so the orders marked are the ones that match
    /// that filter.
    /// </summary>
    private void exportacionAdd_Ok(string result)
    {
        this.restAccess.POST("/OrdenesSetExported", this._jsonOrdenes, setExported_ok);
    }

    /// <summary>
    /// Ends the export chain by hiding the progress panel and naming the desktop file for the user.
    /// </summary>
    private void setExported_ok(string result)
    {
        this.pnlComienzo.SetActive(false);
        this.mensajeArchivo.text = "Localice el archivo exportado en el escritorio de su PC. El nombre es: " + this._fileName;
        this.pnlFinal.SetActive(true);
    }
}
