/*
 * Drives a Unity form that finds an afiliado by credencial (with an optional order number) or by
 * document type and number. It shows the result in two parallel panels of controls and lets the
 * user edit or create the record before moving to the next screen. Searches, list loads and the
 * final obra social lookup are REST POSTs through RESTAccess, and their success callbacks
 * (read_Ok, provincias_Ok, tiposDocumentos_Ok, readOS_ok) carry the flow forward. loadCombos
 * starts a chain: provincias_Ok fills provinces and sex, then requests document types, and
 * tiposDocumentos_Ok shows the panel and, for a found afiliado, copies the form into _afiliado.
 * The shared fields _tipoFormulario, _currentEnter, _id, _afiliado and _afiliadoResult tell every
 * handler which panel is live, what Enter does and whether a record was found.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

/// <summary>
/// Implements IClearMemory through clearMemory. The Credencial and TipoNroDocumento control groups
/// below mirror each other field for field, and read_Ok writes the same afiliado into both.
/// </summary>
public class IngresoOrden : MonoBehaviour, IClearMemory {

	/// <summary>
	/// Active identification mode, either "Credencial" or "TipoNroDocumento". getFieldsValues,
	/// validateFields and the focus logic test for exact equality with "Credencial", so any other
	/// value is handled as the document panel.
	/// </summary>
	private string _tipoFormulario = "Credencial";
	/// <summary>
	/// Action bound to Enter in Update: 1 searches by credencial, 2 searches by document, 3 runs
	/// btnSiguiente_click and 4 confirms creation from the message box. -1, or any other value,
	/// makes Enter do nothing.
	/// </summary>
	private int _currentEnter = -1;

	//Control vars
	private afiliado _afiliado;
	/// <summary>
	/// Province list from the last /Provincias response. provincias_Ok builds the province
	/// dropdowns in this list's order, so a dropdown index maps straight to a list position.
	/// </summary>
	private provinciasListResult _provinciasListResult;
	/// <summary>
	/// Document type list from /TiposDocumentos, indexed by the document type dropdowns the same
	/// way. BuscarTipoNroDocumento_click and getFieldsValues index into it, so it must be loaded
	/// before they run.
	/// </summary>
	private tiposDocumentosListResult _tiposDocumentosListResult;
	/// <summary>
	/// Last search response. provincias_Ok, tiposDocumentos_Ok and obraSocialChanged read its
	/// afiliado to preselect the province, document type and sex and to fill the CSC input.
	/// </summary>
	private afiliadoResult _afiliadoResult;
	//Params
	private int _idEntidad;
	/// <summary>
	/// Set on an Enter key-down and cleared on key-up, so holding Enter fires its action once per
	/// press instead of once per frame.
	/// </summary>
	private bool _processingEnter = false;
	/// <summary>
	/// Gates Update, so Enter is handled only while this screen owns the input. EnterForm sets it;
	/// btnSiguiente_click and clearMemory clear it.
	/// </summary>
	private bool _isInCurrentForm = false;
	/// <summary>
	/// Id of the afiliado returned by the last search, or 0 when none was found or the form was
	/// reset. It is copied into _afiliado.id and decides whether the combo callbacks preselect the
	/// afiliado's values.
	/// </summary>
	private int _id;
	/// <summary>
	/// Read in tiposDocumentos_Ok: when true, that callback only resets it and skips the final step
	/// of showing the panel.
	/// </summary>
	private bool _isUpdatingCombo = false;

	/// <summary>
	/// Every server call of this screen goes through this component's POST with a success callback.
	/// </summary>
	private RESTAccess restAccess;

	//Credencial Controls
	public InputField txtCredencialCredencial;
	public InputField txtNroOrdenCredencial;
	public InputField txtVigenciaDesdeCredencial;
	public InputField txtVigenciaHastaCredencial;
	public InputField txtApellidoCredencial;
	public InputField txtNombreCredencial;
	public Dropdown cboSexoCredencial;
	public InputField txtDireccionCredencial;
	public InputField txtCodigoPostalCredencial;
	public InputField txtCiudadCredencial;
	public Dropdown cboProvinciaCredencial;
	public InputField txtTelefonoCredencial;
	public InputField txtEmailCredencial;
	public InputField txtCuitCredencial;
	public InputField txtFechaNacimientoCredencial;
	public Dropdown cboTipoDocumentoCredencial;
	public InputField txtDocumentoCredencial;
	public UIDropDownSearch uiddObraSocialCredencial;
	public UIDropDownSearch uiddPlanCredencial;

	/// <summary>
	/// Labels paired with the credential inputs. validateFields colours them red for invalid fields
	/// and black otherwise, and setControlsBlack resets them.
	/// </summary>
	public Text lblCredencialCredencial;
	public Text lblNroOrdenCredencial;
	public Text lblVigenciaDesdeCredencial;
	public Text lblVigenciaHastaCredencial;
	public Text lblApellidoCredencial;
	public Text lblNombreCredencial;
	public Text lblDireccionCredencial;
	public Text lblCodigoPostalCredencial;
	public Text lblCiudadCredencial;
	public Text lblTelefonoCredencial;
	public Text lblEmailCredencial;
	public Text lblCuitCredencial;
	public Text lblFechaNacimientoCredencial;
	public Text lblDocumentoCredencial;
	public Text lblCboObrasSocialesCredencial;
	public Text lblCboPlanObraSocialCredencial;


	//TipoNroDocumento Controls
	public Dropdown cboTipoDocumentoTipoNroDocumento;
	public InputField txtDocumentoTipoNroDocumento;
	public InputField txtApellidoTipoNroDocumento;
	public InputField txtNombreTipoNroDocumento;
	public Dropdown cboSexoTipoNroDocumento;
	public InputField txtDireccionTipoNroDocumento;
	public InputField txtCodigoPostalTipoNroDocumento;
	public InputField txtCiudadTipoNroDocumento;
	public Dropdown cboProvinciaTipoNroDocumento;
	public InputField txtTelefonoTipoNroDocumento;
	public InputField txtEmailTipoNroDocumento;
	public InputField txtCuitTipoNroDocumento;
	public InputField txtFechaNacimientoTipoNroDocumento;
	public InputField txtCredencialTipoNroDocumento;
	public InputField txtNroOrdenTipoNroDocumento;
	public InputField txtVigenciaDesdeTipoNroDocumento;
	public InputField txtVigenciaHastaTipoNroDocumento;
	public UIDropDownSearch uiddObraSocialTipoNroDocumento;
	public UIDropDownSearch uiddPlanTipoNroDocumento;

	/// <summary>
	/// Labels for the document panel, coloured by validateFields and reset by setControlsBlack just
	/// like the credential labels.
	/// </summary>
	public Text lblDocumentoTipoNroDocumento;
	public Text lblApellidoTipoNroDocumento;
	public Text lblNombreTipoNroDocumento;
	public Text lblDireccionTipoNroDocumento;
	public Text lblCodigoPostalTipoNroDocumento;
	public Text lblCiudadTipoNroDocumento;
	public Text lblTelefonoTipoNroDocumento;
	public Text lblEmailTipoNroDocumento;
	public Text lblCuitTipoNroDocumento;
	public Text lblFechaNacimientoTipoNroDocumento;
	public Text lblCredencialTipoNroDocumento;
	public Text lblNroOrdenTipoNroDocumento;
	public Text lblVigenciaDesdeTipoNroDocumento;
	public Text lblVigenciaHastaTipoNroDocumento;
	public Text lblCboObrasSocialesTipoNroDocumento;
	public Text lblCboPlanObraSocialTipoNroDocumento;

	//Panels
	public GameObject pnlActual;
	/// <summary>
	/// Screen that opened this one. tiposDocumentos_Ok hides it and shows pnlActual when the combo
	/// chain ends, and Back_click reverses that.
	/// </summary>
	public GameObject pnlCaller;
	/// <summary>
	/// Shown with txtError's message when validateFields fails; hidden on success and by clearAll.
	/// </summary>
	public GameObject pnlError;
    /// <summary>
    /// Containers of the two identification modes, of which the handlers keep one active at a time.
    /// Each holds a CSC input (txtCSC2 in the credential panel, txtCSC in the document panel) and a
    /// lblCsc label, both found by name at run time.
    /// </summary>
    public GameObject pnlIdentificacionCredencial;
    public GameObject pnlIdentificacionTipoNroDocumento;

    //Controls
    public Text txtError;

	/// <summary>
	/// Message box, shade and menu blocker, which read_Ok shows together when a search finds
	/// nobody. msgBoxCrear_click and msgBoxReintentar_click hide all three together.
	/// </summary>
	public GameObject pnlMsgBox;
	public GameObject pnlSombra;
	public GameObject pnlMenuDisabled;
	/// <summary>
	/// Next step of the flow. readOS_ok passes it the completed afiliado and the entity id before
	/// calling its EnterForm.
	/// </summary>
	public IngresoOrden2 pnlNext;
	// Use this for initialization
	void Start () {
		// Resolved once by object name; every later POST relies on a MainScreen object carrying
		// RESTAccess being present when Start runs.
		restAccess = GameObject.Find("MainScreen").GetComponent<RESTAccess>();

		// Both obra social pickers share one handler, which resets both plan pickers and toggles
		// the CSC input of whichever panel is active.
		uiddObraSocialCredencial.OnValueChanged += obraSocialChanged;
		uiddObraSocialTipoNroDocumento.OnValueChanged += obraSocialChanged;
		// Each date input is reformatted when editing ends, so typing eight characters yields the
		// dd/MM/yyyy text that getFieldsValues and validateFields parse.
		txtFechaNacimientoCredencial.onEndEdit.AddListener(i => fechaNacimientoCredencialEndEdit());
		txtFechaNacimientoTipoNroDocumento.onEndEdit.AddListener(i => fechaNacimientoTipoNroDocumentoEndEdit());
		txtVigenciaDesdeCredencial.onEndEdit.AddListener(i => fechaVigenciaDesdeCredencialEndEdit());
		txtVigenciaDesdeTipoNroDocumento.onEndEdit.AddListener(i => fechaVigenciaDesdeTipoNroDocumentoEndEdit());
		txtVigenciaHastaCredencial.onEndEdit.AddListener(i => fechaVigenciaHastaCredencialEndEdit());
		txtVigenciaHastaTipoNroDocumento.onEndEdit.AddListener(i => fechaVigenciaHastaTipoNroDocumentoEndEdit());
        // The CSC inputs start disabled; read_Ok and obraSocialChanged enable them only for an
        // obra social that needs a CSC.
        pnlIdentificacionTipoNroDocumento.transform.Find("txtCSC").GetComponent<InputField>().interactable = false;
        pnlIdentificacionCredencial.transform.Find("txtCSC2").GetComponent<InputField>().interactable = false;
    }

    // Update is called once per frame
    void Update () {
		if (_isInCurrentForm) {
			// Return and keypad Enter both count. The action runs on key-down only while
			// _processingEnter is false, and the flag then blocks repeats until key-up.
			if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)) {
				if (!_processingEnter) {
					_processingEnter = true;
					// Several actions also change _currentEnter, so the next press follows the new
					// state. For example, a successful search sets it to 3 and the next Enter runs
					// btnSiguiente_click.
					switch (_currentEnter) {
					case 1:
						BuscarCredencial_click ();
						break;
					case 2:
						BuscarTipoNroDocumento_click ();
						break;
					case 3:
						btnSiguiente_click ();
						break;
					case 4:
						msgBoxCrear_click ();
						break;
					}
				}
			}
			// Releasing either Enter key re-arms the handler; without this, _processingEnter would
			// stay true and Enter would stop responding.
			if (Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return)) {
				if (_processingEnter) {
					_processingEnter = false;
				}
			}
		}
	}

	/// <summary>
	/// Entry point from the previous screen. It arms keyboard handling, resets all data and
	/// controls, starts in document mode with focus on the document number, and begins the combo
	/// chain whose last callback makes this panel visible.
	/// </summary>
	public void EnterForm() {
		_isInCurrentForm = true;
		_processingEnter = false;
		clearAll ();
		setNotInteractable ();
		pnlError.SetActive (false);
		_currentEnter = 2;
		_tipoFormulario = "TipoNroDocumento";
		pnlIdentificacionCredencial.SetActive (false);
		pnlIdentificacionTipoNroDocumento.SetActive (true);
		txtDocumentoTipoNroDocumento.Select ();
		txtDocumentoTipoNroDocumento.ActivateInputField ();
		// Runs after the reset, so with _id at 0 provincias_Ok and tiposDocumentos_Ok select the
		// first entry of each list.
		loadCombos ();
	}

	public void Back_click() {
		// Cached lists and the search result are dropped before returning, so a later EnterForm
		// reloads everything.
		clearMemory ();
		pnlActual.SetActive (false);
		pnlCaller.SetActive (true);
	}
	
	/// <summary>
	/// Switches to document mode without clearing anything. read_Ok fills both panels, so a record
	/// already found stays visible here.
	/// </summary>
	public void TipoNroDocumento_click() {
		_currentEnter = 2;
		_tipoFormulario = "TipoNroDocumento";
		pnlIdentificacionCredencial.SetActive (false);
		pnlIdentificacionTipoNroDocumento.SetActive (true);
		txtDocumentoTipoNroDocumento.Select ();
		txtDocumentoTipoNroDocumento.ActivateInputField ();
	}
	
	/// <summary>
	/// Switches to credential mode without clearing data, the counterpart of
	/// TipoNroDocumento_click.
	/// </summary>
	public void Credencial_click() {
		_currentEnter = 1;
		_tipoFormulario = "Credencial";
		pnlIdentificacionCredencial.SetActive (true);
		pnlIdentificacionTipoNroDocumento.SetActive (false);
		txtCredencialCredencial.Select ();
		txtCredencialCredencial.ActivateInputField ();
	}

	public void BuscarCredencial_click () {
		// Nothing is sent when the trimmed credencial is blank. A non-blank order number adds a
		// NroOrden segment: credencial 123 with order 01 posts to
		// /Afiliado/Credencial/123/NroOrden/01.
		string credencial = txtCredencialCredencial.text.Trim ();
		string nroOrden = txtNroOrdenCredencial.text.Trim ();
		if (credencial != "") {
			if (nroOrden != "") {
				restAccess.POST ("/Afiliado/Credencial/" + credencial + "/NroOrden/" + nroOrden, null, read_Ok, null);
			}
			else {
				restAccess.POST ("/Afiliado/Credencial/" + credencial, null, read_Ok, null);
			}
		}
	}

	public void BuscarTipoNroDocumento_click () {
		// The type id comes from the cached list at the dropdown's index, so document types must
		// already be loaded. The request is sent only when both the type id text and the trimmed
		// number are non-empty.
		string tipoDocumento = _tiposDocumentosListResult.tiposDocumentos [cboTipoDocumentoTipoNroDocumento.value].id.ToString().Trim ();
		string nroDocumento = txtDocumentoTipoNroDocumento.text.Trim();
		if (tipoDocumento != "" && nroDocumento != "") {
			restAccess.POST ("/Afiliado/TipoDocumento/" + tipoDocumento + "/NumeroDocumento/" + nroDocumento, null, read_Ok, null);
		}
	}

	public void btnSiguiente_click () {
		// getFieldsValues must run first, because validateFields checks several rules against the
		// values it copies into _afiliado.
		getFieldsValues ();
		if (validateFields ()) {
			// Enter handling is disarmed before the request, so extra presses while the next
			// screen loads do nothing here.
			_isInCurrentForm = false;
			_currentEnter = -1;
			// validateFields rejects an obra social id of -1, so the id in this path is a selected
			// one. readOS_ok continues the flow.
			restAccess.POST ("/ObraSocial/" + _afiliado.obraSocial.id, null, readOS_ok, null);
		}
	}

	private void readOS_ok(string results) {
		obraSocialResult osResult = JsonConvert.DeserializeObject<obraSocialResult> (results);
		// Only the gravada flag is taken from the server's obra social; the id and name chosen in
		// the form stay as they are.
		_afiliado.obraSocial.gravada = osResult.obraSocial.gravada;
		// The setters run before EnterForm, so the next screen starts with the afiliado and entity
		// already in place.
		pnlNext.setAfiliado (_afiliado);
		pnlNext.setEntidad (_idEntidad);
		pnlNext.EnterForm ();
	}

	public void btnRestablecer_click () {
		// Resets data and controls but keeps the current mode. It restores that mode's search
		// focus and Enter action, then reloads the combos.
		clearAll ();
		setNotInteractable ();
		if (_tipoFormulario == "Credencial") {
			_currentEnter = 1;
			pnlIdentificacionCredencial.SetActive (true);
			pnlIdentificacionTipoNroDocumento.SetActive (false);
			txtCredencialCredencial.Select ();
			txtCredencialCredencial.ActivateInputField ();
		}
		else {
			_currentEnter = 2;
			pnlIdentificacionCredencial.SetActive (false);
			pnlIdentificacionTipoNroDocumento.SetActive (true);
			txtDocumentoTipoNroDocumento.Select ();
			txtDocumentoTipoNroDocumento.ActivateInputField ();
		}
		loadCombos ();
	}

	public void msgBoxCrear_click () {
		// Accepts creating a new afiliado after a failed search. It closes the message box and
		// opens every field for editing; _id stays 0, so getFieldsValues later sets _afiliado.id
		// to 0.
		pnlMsgBox.SetActive (false);
		pnlSombra.SetActive (false);
		pnlMenuDisabled.SetActive (false);
		setInteractable ();
		if (_tipoFormulario == "Credencial") {
			txtVigenciaDesdeCredencial.Select ();
			txtVigenciaDesdeCredencial.ActivateInputField ();
		}
		else {
			txtApellidoTipoNroDocumento.Select ();
			txtApellidoTipoNroDocumento.ActivateInputField ();
		}
		// Enter now runs btnSiguiente_click, the same as after a successful search.
		_currentEnter = 3;
	}

	public void msgBoxReintentar_click () {
		// Dismisses the message box and returns to searching. Only the search key fields stay
		// editable, and Enter again runs the current mode's search.
		pnlMsgBox.SetActive (false);
		pnlSombra.SetActive (false);
		pnlMenuDisabled.SetActive (false);
		setNotInteractable ();
		if (_tipoFormulario == "Credencial") {
			_currentEnter = 1;
			txtCredencialCredencial.Select ();
			txtCredencialCredencial.ActivateInputField ();
		}
		else {
			_currentEnter = 2;
			txtDocumentoTipoNroDocumento.Select ();
			txtDocumentoTipoNroDocumento.ActivateInputField ();
		}
	}

	public void setEntidad(int Entidad) {
		// Kept only to be forwarded to pnlNext in readOS_ok.
		_idEntidad = Entidad;
	}

	public void clearMemory() {
		// After this, getFieldsValues and BuscarTipoNroDocumento_click cannot index the lists
		// until a new loadCombos completes. Setting _isInCurrentForm false also stops Update from
		// handling Enter.
		_provinciasListResult = null;
		_tiposDocumentosListResult = null;
		_afiliadoResult = null;
		_isInCurrentForm = false;
		_currentEnter = -1;
	}


	//Private methods
	private void fechaNacimientoCredencialEndEdit() {
		// Any trimmed text of exactly eight characters gets slashes after the second and fourth
		// characters: abcdefgh becomes ab/cd/efgh. Other lengths, including an already formatted
		// ten-character date, are left alone. The five handlers below apply the same rule to their
		// own inputs.
		string fecha = txtFechaNacimientoCredencial.text.Trim();
		if (fecha.Length == 8) {
			txtFechaNacimientoCredencial.text = fecha.Substring (0, 2) + "/" + fecha.Substring (2, 2) + "/" + fecha.Substring (4, 4);
		}
	}
	private void fechaNacimientoTipoNroDocumentoEndEdit() {
		string fecha = txtFechaNacimientoTipoNroDocumento.text.Trim();
		if (fecha.Length == 8) {
			txtFechaNacimientoTipoNroDocumento.text = fecha.Substring (0, 2) + "/" + fecha.Substring (2, 2) + "/" + fecha.Substring (4, 4);
		}
	}
	private void fechaVigenciaDesdeCredencialEndEdit() {
		string fecha = txtVigenciaDesdeCredencial.text.Trim();
		if (fecha.Length == 8) {
			txtVigenciaDesdeCredencial.text = fecha.Substring (0, 2) + "/" + fecha.Substring (2, 2) + "/" + fecha.Substring (4, 4);
		}
	}
	private void fechaVigenciaDesdeTipoNroDocumentoEndEdit() {
		string fecha = txtVigenciaDesdeTipoNroDocumento.text.Trim();
		if (fecha.Length == 8) {
			txtVigenciaDesdeTipoNroDocumento.text = fecha.Substring (0, 2) + "/" + fecha.Substring (2, 2) + "/" + fecha.Substring (4, 4);
		}
	}
	private void fechaVigenciaHastaCredencialEndEdit() {
		string fecha = txtVigenciaHastaCredencial.text.Trim();
		if (fecha.Length == 8) {
			txtVigenciaHastaCredencial.text = fecha.Substring (0, 2) + "/" + fecha.Substring (2, 2) + "/" + fecha.Substring (4, 4);
		}
	}
	private void fechaVigenciaHastaTipoNroDocumentoEndEdit() {
		string fecha = txtVigenciaHastaTipoNroDocumento.text.Trim();
		if (fecha.Length == 8) {
			txtVigenciaHastaTipoNroDocumento.text = fecha.Substring (0, 2) + "/" + fecha.Substring (2, 2) + "/" + fecha.Substring (4, 4);
		}
	}

	/// <summary>
	/// Copies the active panel's controls into the existing _afiliado, so clearAll must have
	/// created it and both lists must be loaded. Dates are parsed as dd/MM/yyyy and stored as
	/// yyyy-MM-dd. A date that does not parse leaves _afiliado's previous value for that field
	/// untouched. Text is copied as typed, without trimming.
	/// </summary>
	private void getFieldsValues () {
		if (_tipoFormulario == "Credencial") {
			_afiliado.id = _id;
			_afiliado.apellido = txtApellidoCredencial.text;
			_afiliado.nombre = txtNombreCredencial.text;
			_afiliado.direccion = txtDireccionCredencial.text;
			_afiliado.codigoPostal = txtCodigoPostalCredencial.text;
			_afiliado.ciudad = txtCiudadCredencial.text;
			_afiliado.telefono = txtTelefonoCredencial.text;
			_afiliado.email = txtEmailCredencial.text;
			_afiliado.cuil = txtCuitCredencial.text;
            // The CSC is read from the credential panel's txtCSC2 even when that input is disabled
            // and empty.
            _afiliado.csc = pnlIdentificacionCredencial.transform.Find("txtCSC2").GetComponent<InputField>().text;
            // The initial value is overwritten by each TryParseExact; it serves only as the out
            // target.
            DateTime fecha = DateTime.Now;
			if (DateTime.TryParseExact (txtFechaNacimientoCredencial.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
				_afiliado.fechaNacimiento = fecha.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
			if (DateTime.TryParseExact (txtVigenciaDesdeCredencial.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
				_afiliado.vigenciaDesde = fecha.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
			if (DateTime.TryParseExact (txtVigenciaHastaCredencial.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
				_afiliado.vigenciaHasta = fecha.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
			_afiliado.numeroDocumento = txtDocumentoCredencial.text;
			_afiliado.credencial = txtCredencialCredencial.text;
			_afiliado.nroOrden = txtNroOrdenCredencial.text;
			// activo is set to true regardless of what the loaded record held.
			_afiliado.activo = true;
			// Obra social and plan always get fresh objects. They carry an id and name only when
			// the picker has a selection; a picker at -1 leaves an empty object.
			if (uiddObraSocialCredencial.getId() != -1) {
				_afiliado.obraSocial = new obraSocial ();
				_afiliado.obraSocial.id = uiddObraSocialCredencial.getId ();
				_afiliado.obraSocial.nombre = uiddObraSocialCredencial.getText ();
			}
			else {
				_afiliado.obraSocial = new obraSocial ();
			}
			if (uiddPlanCredencial.getId() != -1) {
				_afiliado.planObraSocial = new planObraSocial ();
				_afiliado.planObraSocial.id = uiddPlanCredencial.getId ();
				_afiliado.planObraSocial.nombrePlan = uiddPlanCredencial.getText ();
			}
			else {
				_afiliado.planObraSocial = new planObraSocial ();
			}
			// Province and document type are taken by dropdown index from the cached lists, which
			// matches because the callbacks built the options in list order. An empty list gives a
			// fresh empty object instead.
			if (_provinciasListResult.provincias.Count > 0 && _provinciasListResult.provincias.Count >= cboProvinciaCredencial.value) {
				_afiliado.provincia = _provinciasListResult.provincias [cboProvinciaCredencial.value];
			}
			else {
				_afiliado.provincia = new provincia ();
			}
			if (_tiposDocumentosListResult.tiposDocumentos.Count > 0 && _tiposDocumentosListResult.tiposDocumentos.Count >= cboTipoDocumentoCredencial.value) {
				_afiliado.tipoDocumento = _tiposDocumentosListResult.tiposDocumentos [cboTipoDocumentoCredencial.value];
			}
			else {
				_afiliado.tipoDocumento = new tipoDocumento ();
			}
			// Index 0 is MASCULINO in the options built by provincias_Ok, so 0 maps to 'M' and any
			// other index maps to 'F'.
			if (cboSexoCredencial.value == 0) {
				_afiliado.sexo = 'M';
			} else {
				_afiliado.sexo = 'F';
			}
		}
		else {
			// Document panel: the same mapping as above, taken from the mirrored controls and the
			// txtCSC input.
			_afiliado.id = _id;
			_afiliado.apellido = txtApellidoTipoNroDocumento.text;
			_afiliado.nombre = txtNombreTipoNroDocumento.text;
			_afiliado.direccion = txtDireccionTipoNroDocumento.text;
			_afiliado.codigoPostal = txtCodigoPostalTipoNroDocumento.text;
			_afiliado.ciudad = txtCiudadTipoNroDocumento.text;
			_afiliado.telefono = txtTelefonoTipoNroDocumento.text;
			_afiliado.email = txtEmailTipoNroDocumento.text;
			_afiliado.cuil = txtCuitTipoNroDocumento.text;
            // The document panel's CSC input is named txtCSC, unlike txtCSC2 in the credential
            // panel.
            _afiliado.csc = pnlIdentificacionTipoNroDocumento.transform.Find("txtCSC").GetComponent<InputField>().text;
            DateTime fecha = DateTime.Now;
			if (DateTime.TryParseExact (txtFechaNacimientoTipoNroDocumento.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
				_afiliado.fechaNacimiento = fecha.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
			_afiliado.numeroDocumento = txtDocumentoTipoNroDocumento.text;
			_afiliado.credencial = txtCredencialTipoNroDocumento.text;
			_afiliado.nroOrden = txtNroOrdenTipoNroDocumento.text;
			if (DateTime.TryParseExact (txtVigenciaDesdeTipoNroDocumento.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
				_afiliado.vigenciaDesde = fecha.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
			if (DateTime.TryParseExact (txtVigenciaHastaTipoNroDocumento.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
				_afiliado.vigenciaHasta = fecha.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
			_afiliado.activo = true;
			if (uiddObraSocialTipoNroDocumento.getId() != -1) {
				_afiliado.obraSocial = new obraSocial ();
				_afiliado.obraSocial.id = uiddObraSocialTipoNroDocumento.getId ();
				_afiliado.obraSocial.nombre = uiddObraSocialTipoNroDocumento.getText ();
			}
			else {
				_afiliado.obraSocial = new obraSocial ();
			}
			if (uiddPlanTipoNroDocumento.getId() != -1) {
				_afiliado.planObraSocial = new planObraSocial ();
				_afiliado.planObraSocial.id = uiddPlanTipoNroDocumento.getId ();
				_afiliado.planObraSocial.nombrePlan = uiddPlanTipoNroDocumento.getText ();
			}
			else {
				_afiliado.planObraSocial = new planObraSocial ();
			}
			if (_provinciasListResult.provincias.Count > 0 && _provinciasListResult.provincias.Count >= cboProvinciaTipoNroDocumento.value) {
				_afiliado.provincia = _provinciasListResult.provincias [cboProvinciaTipoNroDocumento.value];
			}
			else {
				_afiliado.provincia = new provincia ();
			}
			if (_tiposDocumentosListResult.tiposDocumentos.Count > 0 && _tiposDocumentosListResult.tiposDocumentos.Count >= cboTipoDocumentoTipoNroDocumento.value) {
				_afiliado.tipoDocumento = _tiposDocumentosListResult.tiposDocumentos [cboTipoDocumentoTipoNroDocumento.value];
			}
			else {
				_afiliado.tipoDocumento = new tipoDocumento ();
			}
			if (cboSexoTipoNroDocumento.value == 0) {
				_afiliado.sexo = 'M';
			} else {
				_afiliado.sexo = 'F';
			}
		}
	}

	/// <summary>
	/// Checks the active panel and colours each checked label red or black. It gathers every
	/// failure instead of stopping at the first, so the user sees all bad fields at once. Text
	/// rules use the values getFieldsValues just copied, while dates are re-parsed from the inputs.
	/// </summary>
	private bool validateFields() {
		bool result = true;
		if (_tipoFormulario == "Credencial") {
			// Only an exact empty string fails; a value of spaces counts as filled, because
			// getFieldsValues does not trim.
			if (_afiliado.apellido == "") {
				lblApellidoCredencial.color = Color.red;
				result = false;
			}
			else {
				lblApellidoCredencial.color = Color.black;
			}
			if (_afiliado.nombre == "") {
				lblNombreCredencial.color = Color.red;
				result = false;
			}
			else {
				lblNombreCredencial.color = Color.black;
			}
			if (_afiliado.credencial == "") {
				lblCredencialCredencial.color = Color.red;
				result = false;
			}
			else {
				lblCredencialCredencial.color = Color.black;
			}
			if (_afiliado.numeroDocumento == "") {
				lblDocumentoCredencial.color = Color.red;
				result = false;
			}
			else {
				lblDocumentoCredencial.color = Color.black;
			}
			// For obra social ids 155, 136 and 167 a CSC is required, and an empty value or "000"
			// fails. "000" is what read_Ok and obraSocialChanged write when the stored csc is
			// null. For other ids lblCsc is not recoloured.
			if (uiddObraSocialCredencial.getId() == 155 || uiddObraSocialCredencial.getId() == 136 || uiddObraSocialCredencial.getId() == 167) {
				if (_afiliado.csc == "000" || _afiliado.csc == string.Empty) {
					pnlIdentificacionCredencial.transform.Find ("lblCsc").GetComponent<Text> ().color = Color.red;
					result = false;
				} else {
					pnlIdentificacionCredencial.transform.Find ("lblCsc").GetComponent<Text> ().color = Color.black;
				}
			}
			DateTime fecha;
			// The birth date is required and must parse as dd/MM/yyyy; no range is checked.
			if (!DateTime.TryParseExact (txtFechaNacimientoCredencial.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
				lblFechaNacimientoCredencial.color = Color.red;
				result = false;
			}
			else {
				lblFechaNacimientoCredencial.color = Color.black;
			}
			// Vigencia desde is optional. When present it must parse and must not lie in the
			// future; a date of today parses to midnight and passes.
			if (txtVigenciaDesdeCredencial.text != "") {
				if (!DateTime.TryParseExact (txtVigenciaDesdeCredencial.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
					lblVigenciaDesdeCredencial.color = Color.red;
					result = false;
				}
				else if (fecha > DateTime.Now) {
					lblVigenciaDesdeCredencial.color = Color.red;
					result = false;
				}
				else {
					lblVigenciaDesdeCredencial.color = Color.black;
				}
			}
			// Vigencia hasta is required and compared with the current date and time. It parses to
			// midnight, so a hasta of today is already earlier than DateTime.Now and fails, while
			// tomorrow passes.
			if (!DateTime.TryParseExact (txtVigenciaHastaCredencial.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
				lblVigenciaHastaCredencial.color = Color.red;
				result = false;
			}
			else {
				//Validar que venza despues de hoy
				if (fecha >= DateTime.Now) {
					lblVigenciaHastaCredencial.color = Color.black;
				}
				else {
					lblVigenciaHastaCredencial.color = Color.red;
					result = false;
				}
			}
			// -1 is the no-selection id that setControlsEmpty and obraSocialChanged put in the
			// pickers.
			if (uiddObraSocialCredencial.getId() == -1) {
				lblCboObrasSocialesCredencial.color = Color.red;
				result = false;
			} else {
				lblCboObrasSocialesCredencial.color = Color.black;
			}
			if (uiddPlanCredencial.getId() == -1) {
				lblCboPlanObraSocialCredencial.color = Color.red;
				result = false;
			} else {
				lblCboPlanObraSocialCredencial.color = Color.black;
			}
		}
		else {
			// Document panel: the same rules as the credential branch, applied to the mirrored
			// controls and labels.
			if (_afiliado.apellido == "") {
				lblApellidoTipoNroDocumento.color = Color.red;
				result = false;
			}
			else {
				lblApellidoTipoNroDocumento.color = Color.black;
			}
			if (_afiliado.nombre == "") {
				lblNombreTipoNroDocumento.color = Color.red;
				result = false;
			}
			else {
				lblNombreTipoNroDocumento.color = Color.black;
			}
			if (_afiliado.credencial == "") {
				lblCredencialTipoNroDocumento.color = Color.red;
				result = false;
			}
			else {
				lblCredencialTipoNroDocumento.color = Color.black;
			}
			if (_afiliado.numeroDocumento == "") {
				lblDocumentoTipoNroDocumento.color = Color.red;
				result = false;
			}
			else {
				lblDocumentoTipoNroDocumento.color = Color.black;
			}
			if (uiddObraSocialTipoNroDocumento.getId() == 155 || uiddObraSocialTipoNroDocumento.getId() == 136 || uiddObraSocialTipoNroDocumento.getId() == 167) {
				if (_afiliado.csc == "000" || _afiliado.csc == string.Empty) {
					pnlIdentificacionTipoNroDocumento.transform.Find ("lblCsc").GetComponent<Text> ().color = Color.red;
					result = false;
				} else {
					pnlIdentificacionTipoNroDocumento.transform.Find ("lblCsc").GetComponent<Text> ().color = Color.black;
				}
			}
			// Same date rules as the credential branch: birth date required, desde optional and
			// not in the future, hasta required and later than now.
			DateTime fecha;
			if (!DateTime.TryParseExact (txtFechaNacimientoTipoNroDocumento.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
				lblFechaNacimientoTipoNroDocumento.color = Color.red;
				result = false;
			}
			else {
				lblFechaNacimientoTipoNroDocumento.color = Color.black;
			}
			if (txtVigenciaDesdeTipoNroDocumento.text != "") {
				if (!DateTime.TryParseExact (txtVigenciaDesdeTipoNroDocumento.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
					lblVigenciaDesdeTipoNroDocumento.color = Color.red;
					result = false;
				}
				else if (fecha > DateTime.Now) {
					lblVigenciaDesdeTipoNroDocumento.color = Color.red;
					result = false;
				}
				else {
					lblVigenciaDesdeTipoNroDocumento.color = Color.black;
				}
			}
			if (!DateTime.TryParseExact (txtVigenciaHastaTipoNroDocumento.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)) {
				lblVigenciaHastaTipoNroDocumento.color = Color.red;
				result = false;
			}
			else {
				//Validar que venza despues de hoy
				if (fecha >= DateTime.Now) {
					lblVigenciaHastaTipoNroDocumento.color = Color.black;
				}
				else {
					lblVigenciaHastaTipoNroDocumento.color = Color.red;
					result = false;
				}
			}
			if (uiddObraSocialTipoNroDocumento.getId() == -1) {
				lblCboObrasSocialesTipoNroDocumento.color = Color.red;
				result = false;
			} else {
				lblCboObrasSocialesTipoNroDocumento.color = Color.black;
			}
			if (uiddPlanTipoNroDocumento.getId() == -1) {
				lblCboPlanObraSocialTipoNroDocumento.color = Color.red;
				result = false;
			} else {
				lblCboPlanObraSocialTipoNroDocumento.color = Color.black;
			}
		}
		// A single message covers every failure; the red labels show which fields to fix.
		if (!result) {
			txtError.text = "Revise los campos indicados en rojo";
			pnlError.SetActive (true);
		}
		else {
			pnlError.SetActive (false);
		}
		return result;
	}

	private void clearAll() {
		//Guardo un puntero de esta clase en el MainScreen para poder invocar un metodo desde otra clase
		GameObject.Find ("MainScreen").GetComponent<menuControl> ()._scriptActual = this;
		pnlError.SetActive (false);
		// A fresh afiliado with empty nested objects replaces the previous one, so getFieldsValues
		// can assign into it. A new record also starts without values left over from the last
		// search.
		_afiliado = new afiliado ();
		_afiliado.provincia = new provincia ();
		_afiliado.tipoDocumento = new tipoDocumento ();
		_afiliado.obraSocial = new obraSocial ();
		_afiliado.planObraSocial = new planObraSocial ();
		setControlsBlack ();
		setControlsEmpty ();
		// _id at 0 marks that no afiliado is loaded, which keeps the combo callbacks from
		// preselecting a previous afiliado's values.
		_id = 0;
	}

	/// <summary>
	/// Opens every field of both panels for editing once an afiliado is found or creation is
	/// accepted. The CSC inputs are left as they are, since their state follows the obra social.
	/// </summary>
	private void setInteractable() {
		//Credencial
		txtCredencialCredencial.interactable = true;
		txtNroOrdenCredencial.interactable = true;
		txtVigenciaDesdeCredencial.interactable = true;
		txtVigenciaHastaCredencial.interactable = true;
		txtApellidoCredencial.interactable = true;
		txtNombreCredencial.interactable = true;
		cboSexoCredencial.interactable = true;
		txtDireccionCredencial.interactable = true;
		txtCodigoPostalCredencial.interactable = true;
		txtCiudadCredencial.interactable = true;
		cboProvinciaCredencial.interactable = true;
		txtTelefonoCredencial.interactable = true;
		txtEmailCredencial.interactable = true;
		txtCuitCredencial.interactable = true;
		txtFechaNacimientoCredencial.interactable = true;
		cboTipoDocumentoCredencial.interactable = true;
		txtDocumentoCredencial.interactable = true;
		uiddObraSocialCredencial.setInteractable ();
		uiddPlanCredencial.setInteractable ();

		//TipoNroDocumento
		cboTipoDocumentoTipoNroDocumento.interactable = true;
		txtDocumentoTipoNroDocumento.interactable = true;
		txtApellidoTipoNroDocumento.interactable = true;
		txtNombreTipoNroDocumento.interactable = true;
		cboSexoTipoNroDocumento.interactable = true;
		txtDireccionTipoNroDocumento.interactable = true;
		txtCodigoPostalTipoNroDocumento.interactable = true;
		txtCiudadTipoNroDocumento.interactable = true;
		cboProvinciaTipoNroDocumento.interactable = true;
		txtTelefonoTipoNroDocumento.interactable = true;
		txtEmailTipoNroDocumento.interactable = true;
		txtCuitTipoNroDocumento.interactable = true;
		txtFechaNacimientoTipoNroDocumento.interactable = true;
		txtCredencialTipoNroDocumento.interactable = true;
		txtNroOrdenTipoNroDocumento.interactable = true;
		txtVigenciaDesdeTipoNroDocumento.interactable = true;
		txtVigenciaHastaTipoNroDocumento.interactable = true;
		uiddObraSocialTipoNroDocumento.setInteractable ();
		uiddPlanTipoNroDocumento.setInteractable ();
	}

	/// <summary>
	/// Search state: in each panel only the search key fields stay enabled (credencial and order
	/// number, or document type and number). Every data field and both pickers are disabled.
	/// </summary>
	private void setNotInteractable() {
		//Credencial
		txtCredencialCredencial.interactable = true;
		txtNroOrdenCredencial.interactable = true;
		txtVigenciaDesdeCredencial.interactable = false;
		txtVigenciaHastaCredencial.interactable = false;
		txtApellidoCredencial.interactable = false;
		txtNombreCredencial.interactable = false;
		cboSexoCredencial.interactable = false;
		txtDireccionCredencial.interactable = false;
		txtCodigoPostalCredencial.interactable = false;
		txtCiudadCredencial.interactable = false;
		cboProvinciaCredencial.interactable = false;
		txtTelefonoCredencial.interactable = false;
		txtEmailCredencial.interactable = false;
		txtCuitCredencial.interactable = false;
		txtFechaNacimientoCredencial.interactable = false;
		cboTipoDocumentoCredencial.interactable = false;
		txtDocumentoCredencial.interactable = false;
		uiddObraSocialCredencial.setNotInteractable ();
		uiddPlanCredencial.setNotInteractable ();

		//TipoNroDocumento
		cboTipoDocumentoTipoNroDocumento.interactable = true;
		txtDocumentoTipoNroDocumento.interactable = true;
		txtApellidoTipoNroDocumento.interactable = false;
		txtNombreTipoNroDocumento.interactable = false;
		cboSexoTipoNroDocumento.interactable = false;
		txtDireccionTipoNroDocumento.interactable = false;
		txtCodigoPostalTipoNroDocumento.interactable = false;
		txtCiudadTipoNroDocumento.interactable = false;
		cboProvinciaTipoNroDocumento.interactable = false;
        txtTelefonoTipoNroDocumento.interactable = false;
		txtEmailTipoNroDocumento.interactable = false;
		txtCuitTipoNroDocumento.interactable = false;
		txtFechaNacimientoTipoNroDocumento.interactable = false;
		txtCredencialTipoNroDocumento.interactable = false;
		txtNroOrdenTipoNroDocumento.interactable = false;
		txtVigenciaDesdeTipoNroDocumento.interactable = false;
		txtVigenciaHastaTipoNroDocumento.interactable = false;
		uiddObraSocialTipoNroDocumento.setNotInteractable ();
		uiddPlanTipoNroDocumento.setNotInteractable ();
	}

	/// <summary>
	/// First link of the chain: provincias_Ok, then tiposDocumentos_Ok. The Debug.Log timestamps
	/// pair with those in the callbacks to time both requests.
	/// </summary>
	private void loadCombos () {
		Debug.Log("Inicio Provincias " + DateTime.Now.ToString("ss:fffff"));
		restAccess.POST ("/Provincias", null, provincias_Ok, null);
	}

	/// <summary>
	/// Returns every label that validateFields colours to black, except the lblCsc labels.
	/// </summary>
	private void setControlsBlack() {
		//Credencial
		lblCredencialCredencial.color = Color.black;
		lblNroOrdenCredencial.color = Color.black;
		lblVigenciaDesdeCredencial.color = Color.black;
		lblVigenciaHastaCredencial.color = Color.black;
		lblApellidoCredencial.color = Color.black;
		lblNombreCredencial.color = Color.black;
		lblDireccionCredencial.color = Color.black;
		lblCodigoPostalCredencial.color = Color.black;
		lblCiudadCredencial.color = Color.black;
		lblTelefonoCredencial.color = Color.black;
		lblEmailCredencial.color = Color.black;
		lblCuitCredencial.color = Color.black;
		lblFechaNacimientoCredencial.color = Color.black;
		lblDocumentoCredencial.color = Color.black;
		lblCboObrasSocialesCredencial.color = Color.black;
		lblCboPlanObraSocialCredencial.color = Color.black;

		//TipoNroDocumento
		lblDocumentoTipoNroDocumento.color = Color.black;
		lblApellidoTipoNroDocumento.color = Color.black;
		lblNombreTipoNroDocumento.color = Color.black;
		lblDireccionTipoNroDocumento.color = Color.black;
		lblCodigoPostalTipoNroDocumento.color = Color.black;
		lblCiudadTipoNroDocumento.color = Color.black;
		lblTelefonoTipoNroDocumento.color = Color.black;
		lblEmailTipoNroDocumento.color = Color.black;
		lblCuitTipoNroDocumento.color = Color.black;
		lblFechaNacimientoTipoNroDocumento.color = Color.black;
		lblCredencialTipoNroDocumento.color = Color.black;
		lblNroOrdenTipoNroDocumento.color = Color.black;
		lblVigenciaDesdeTipoNroDocumento.color = Color.black;
		lblVigenciaHastaTipoNroDocumento.color = Color.black;
		lblCboObrasSocialesTipoNroDocumento.color = Color.black;
		lblCboPlanObraSocialTipoNroDocumento.color = Color.black;
	}

	/// <summary>
	/// Blanks every input of both panels and sets every picker to no selection (-1). The CSC inputs
	/// are emptied and disabled as well. Dropdown selections are not changed here; the combo
	/// callbacks set them.
	/// </summary>
	private void setControlsEmpty() {
		//Credencial
		txtCredencialCredencial.text = "";
		txtNroOrdenCredencial.text = "";
		txtVigenciaDesdeCredencial.text = "";
		txtVigenciaHastaCredencial.text = "";
		txtApellidoCredencial.text = "";
		txtNombreCredencial.text = "";
		txtDireccionCredencial.text = "";
		txtCodigoPostalCredencial.text = "";
		txtCiudadCredencial.text = "";
		txtTelefonoCredencial.text = "";
		txtEmailCredencial.text = "";
		txtCuitCredencial.text = "";
		txtFechaNacimientoCredencial.text = "";
		txtDocumentoCredencial.text = "";
		uiddObraSocialCredencial.setText ("");
		uiddPlanCredencial.setText ("");
		uiddObraSocialCredencial.setId (-1);
		uiddPlanCredencial.setId (-1);

		//TipoNroDocumento
		txtDocumentoTipoNroDocumento.text = "";
		txtApellidoTipoNroDocumento.text = "";
		txtNombreTipoNroDocumento.text = "";
		txtDireccionTipoNroDocumento.text = "";
		txtCodigoPostalTipoNroDocumento.text = "";
		txtCiudadTipoNroDocumento.text = "";
		txtTelefonoTipoNroDocumento.text = "";
		txtEmailTipoNroDocumento.text = "";
		txtCuitTipoNroDocumento.text = "";
		txtFechaNacimientoTipoNroDocumento.text = "";
		txtCredencialTipoNroDocumento.text = "";
		txtNroOrdenTipoNroDocumento.text = "";
		txtVigenciaDesdeTipoNroDocumento.text = "";
		txtVigenciaHastaTipoNroDocumento.text = "";
		uiddObraSocialTipoNroDocumento.setText ("");
		uiddObraSocialTipoNroDocumento.setId (-1);
		uiddPlanTipoNroDocumento.setText ("");
		uiddPlanTipoNroDocumento.setId (-1);
        // The CSC inputs are found by name under each panel, so renaming txtCSC or txtCSC2 in the
        // scene breaks these lookups.
        pnlIdentificacionTipoNroDocumento.transform.Find("txtCSC").GetComponent<InputField>().text = string.Empty;
        pnlIdentificacionTipoNroDocumento.transform.Find("txtCSC").GetComponent<InputField>().interactable = false;
        pnlIdentificacionCredencial.transform.Find("txtCSC2").GetComponent<InputField>().text = string.Empty;
        pnlIdentificacionCredencial.transform.Find("txtCSC2").GetComponent<InputField>().interactable = false;
    }



	//Eventos
	private void obraSocialChanged(int id) {
		Debug.Log (id);
		// A real selection (not -1) points both plan pickers at that obra social's plans and
		// clears any plan chosen before. A plan from another obra social therefore cannot stay
		// selected; both panels are updated because one handler serves both pickers.
		if (id != -1) {
			uiddPlanCredencial.serviceURI = "/PlanesObrasSociales/ObraSocial/" + id.ToString ();
			uiddPlanTipoNroDocumento.serviceURI = "/PlanesObrasSociales/ObraSocial/" + id.ToString ();
			uiddPlanCredencial.setText ("");
			uiddPlanTipoNroDocumento.setText ("");
			uiddPlanCredencial.setId (-1);
			uiddPlanTipoNroDocumento.setId (-1);
			// For ids 155, 136 and 167, the CSC input of the active panel is enabled and filled
			// from the last search result, or with "000" when it has none. Other ids empty and
			// disable it. This branch reads _afiliadoResult, so a search must have completed.
			if (id == 155 || id == 136 || id == 167) {
				// The active panel is chosen by whether the credential container is active;
				// otherwise the document panel is assumed.
				if (pnlIdentificacionCredencial.active) {
					pnlIdentificacionCredencial.transform.Find ("txtCSC2").GetComponent<InputField> ().text = _afiliadoResult.afiliado.csc == null ? "000" : _afiliadoResult.afiliado.csc;
					pnlIdentificacionCredencial.transform.Find ("txtCSC2").GetComponent<InputField> ().interactable = true;
				} else {
					pnlIdentificacionTipoNroDocumento.transform.Find ("txtCSC").GetComponent<InputField> ().text = _afiliadoResult.afiliado.csc == null ? "000" : _afiliadoResult.afiliado.csc;
					pnlIdentificacionTipoNroDocumento.transform.Find ("txtCSC").GetComponent<InputField> ().interactable = true;
				}
			} else {
				if (pnlIdentificacionCredencial.active) {
					pnlIdentificacionCredencial.transform.Find ("txtCSC2").GetComponent<InputField> ().text = string.Empty;
					pnlIdentificacionCredencial.transform.Find ("txtCSC2").GetComponent<InputField> ().interactable = false;
				} else {
					pnlIdentificacionTipoNroDocumento.transform.Find("txtCSC").GetComponent<InputField>().text = string.Empty;
					pnlIdentificacionTipoNroDocumento.transform.Find ("txtCSC").GetComponent<InputField> ().interactable = false;
				}
			}
		}
	}

	/*
	 * Servicios
	 */
	private void read_Ok (string results) {
		// Handles the responses of both search kinds. A non-zero ErrorCode leaves the form exactly
		// as it was.
		_afiliadoResult = JsonConvert.DeserializeObject<afiliadoResult> (results);
		if (_afiliadoResult.ErrorCode == 0) {
			_id = 0;
			// With ErrorCode 0, an id of 0 means no afiliado matched; any other id is a found
			// record that fills both panels.
			if (_afiliadoResult.afiliado.id != 0) {
				_id = _afiliadoResult.afiliado.id;
				txtCredencialCredencial.text = _afiliadoResult.afiliado.credencial;
				txtNroOrdenCredencial.text = _afiliadoResult.afiliado.nroOrden;
                // For three specific obra social names, the active panel's CSC input is enabled
                // and filled with the stored csc or "000". Any other name empties and disables it.
                if (_afiliadoResult.afiliado.obraSocial.nombre == "OSDE" || _afiliadoResult.afiliado.obraSocial.nombre == "PREVENCION SALUD S.A." || _afiliadoResult.afiliado.obraSocial.nombre == "AVALIAN Cobertura Médica") {
                    if (pnlIdentificacionCredencial.active) {
                        pnlIdentificacionCredencial.transform.Find("txtCSC2").GetComponent<InputField>().text = _afiliadoResult.afiliado.csc == null ? "000" : _afiliadoResult.afiliado.csc;
                        pnlIdentificacionCredencial.transform.Find("txtCSC2").GetComponent<InputField>().interactable = true;
                    }
                    else {
                        pnlIdentificacionTipoNroDocumento.transform.Find("txtCSC").GetComponent<InputField>().text = _afiliadoResult.afiliado.csc == null ? "000" : _afiliadoResult.afiliado.csc;
                        pnlIdentificacionTipoNroDocumento.transform.Find("txtCSC").GetComponent<InputField>().interactable = true;
                    }
                }
                else {
                    if (pnlIdentificacionCredencial.active) {
                        pnlIdentificacionCredencial.transform.Find("txtCSC2").GetComponent<InputField>().text = string.Empty;
                        pnlIdentificacionCredencial.transform.Find("txtCSC2").GetComponent<InputField>().interactable = false;
                    }
                    else {
                        pnlIdentificacionTipoNroDocumento.transform.Find("txtCSC").GetComponent<InputField>().text = string.Empty;
                        pnlIdentificacionTipoNroDocumento.transform.Find("txtCSC").GetComponent<InputField>().interactable = false;
                    }
                }
				// Server dates arrive as yyyy-MM-dd and are shown as dd/MM/yyyy, with day and year
				// swapping ends. An empty string blanks the input; ParseExact throws on any other
				// non-empty format.
				if (_afiliadoResult.afiliado.vigenciaDesde != "") {
					DateTime fecha = DateTime.ParseExact (_afiliadoResult.afiliado.vigenciaDesde, "yyyy-MM-dd", CultureInfo.InvariantCulture);
					txtVigenciaDesdeCredencial.text = fecha.ToString ("dd/MM/yyyy", CultureInfo.InvariantCulture);
				}
				else {
					txtVigenciaDesdeCredencial.text = "";
				}
				if (_afiliadoResult.afiliado.vigenciaHasta != "") {
					DateTime fecha = DateTime.ParseExact (_afiliadoResult.afiliado.vigenciaHasta, "yyyy-MM-dd", CultureInfo.InvariantCulture);
					txtVigenciaHastaCredencial.text = fecha.ToString ("dd/MM/yyyy", CultureInfo.InvariantCulture);
				}
				else {
					txtVigenciaHastaCredencial.text = "";
				}
				txtApellidoCredencial.text = _afiliadoResult.afiliado.apellido;
				txtNombreCredencial.text = _afiliadoResult.afiliado.nombre;
				txtDireccionCredencial.text = _afiliadoResult.afiliado.direccion;
				txtCodigoPostalCredencial.text = _afiliadoResult.afiliado.codigoPostal;
				txtCiudadCredencial.text = _afiliadoResult.afiliado.ciudad;
				txtTelefonoCredencial.text = _afiliadoResult.afiliado.telefono;
				txtEmailCredencial.text = _afiliadoResult.afiliado.email;
				txtCuitCredencial.text = _afiliadoResult.afiliado.cuil;
				if (_afiliadoResult.afiliado.fechaNacimiento != "") {
					DateTime fecha = DateTime.ParseExact (_afiliadoResult.afiliado.fechaNacimiento, "yyyy-MM-dd", CultureInfo.InvariantCulture);
					txtFechaNacimientoCredencial.text = fecha.ToString ("dd/MM/yyyy", CultureInfo.InvariantCulture);
				}
				else {
					txtFechaNacimientoCredencial.text = "";
				}
				txtDocumentoCredencial.text = _afiliadoResult.afiliado.numeroDocumento;

				// The document panel gets the same data, so switching modes after a search keeps
				// the record visible.
				txtDocumentoTipoNroDocumento.text = _afiliadoResult.afiliado.numeroDocumento;
				txtApellidoTipoNroDocumento.text = _afiliadoResult.afiliado.apellido;
				txtNombreTipoNroDocumento.text = _afiliadoResult.afiliado.nombre;
				txtDireccionTipoNroDocumento.text = _afiliadoResult.afiliado.direccion;
				txtCodigoPostalTipoNroDocumento.text = _afiliadoResult.afiliado.codigoPostal;
				txtCiudadTipoNroDocumento.text = _afiliadoResult.afiliado.ciudad;
				txtTelefonoTipoNroDocumento.text = _afiliadoResult.afiliado.telefono;
				txtEmailTipoNroDocumento.text = _afiliadoResult.afiliado.email;
				txtCuitTipoNroDocumento.text = _afiliadoResult.afiliado.cuil;
				if (_afiliadoResult.afiliado.fechaNacimiento != "") {
					DateTime fecha = DateTime.ParseExact (_afiliadoResult.afiliado.fechaNacimiento, "yyyy-MM-dd", CultureInfo.InvariantCulture);
					txtFechaNacimientoTipoNroDocumento.text = fecha.ToString ("dd/MM/yyyy", CultureInfo.InvariantCulture);
				}
				else {
					txtFechaNacimientoTipoNroDocumento.text = "";
				}
				txtCredencialTipoNroDocumento.text = _afiliadoResult.afiliado.credencial;
				txtNroOrdenTipoNroDocumento.text = _afiliadoResult.afiliado.nroOrden;
				if (_afiliadoResult.afiliado.vigenciaDesde != "") {
					DateTime fecha = DateTime.ParseExact (_afiliadoResult.afiliado.vigenciaDesde, "yyyy-MM-dd", CultureInfo.InvariantCulture);
					txtVigenciaDesdeTipoNroDocumento.text = fecha.ToString ("dd/MM/yyyy", CultureInfo.InvariantCulture);
				}
				else {
					txtVigenciaDesdeTipoNroDocumento.text = "";
				}
				if (_afiliadoResult.afiliado.vigenciaHasta != "") {
					DateTime fecha = DateTime.ParseExact (_afiliadoResult.afiliado.vigenciaHasta, "yyyy-MM-dd", CultureInfo.InvariantCulture);
					txtVigenciaHastaTipoNroDocumento.text = fecha.ToString ("dd/MM/yyyy", CultureInfo.InvariantCulture);
				}
				else {
					txtVigenciaHastaTipoNroDocumento.text = "";
				}


				// Each panel's pickers receive the afiliado's obra social and plan by both name
				// and id, so validateFields sees real ids rather than -1.
				uiddObraSocialCredencial.setText (_afiliadoResult.afiliado.obraSocial.nombre);
				uiddObraSocialCredencial.setId (_afiliadoResult.afiliado.obraSocial.id);
				uiddPlanCredencial.setText (_afiliadoResult.afiliado.planObraSocial.nombrePlan);
				uiddPlanCredencial.setId (_afiliadoResult.afiliado.planObraSocial.id);
				uiddObraSocialTipoNroDocumento.setText (_afiliadoResult.afiliado.obraSocial.nombre);
				uiddObraSocialTipoNroDocumento.setId (_afiliadoResult.afiliado.obraSocial.id);
				uiddPlanTipoNroDocumento.setText (_afiliadoResult.afiliado.planObraSocial.nombrePlan);
				uiddPlanTipoNroDocumento.setId (_afiliadoResult.afiliado.planObraSocial.id);
				// Reloading the combos now that _id is non-zero lets the callbacks select this
				// afiliado's province, sex and document type. tiposDocumentos_Ok then copies the
				// completed form into _afiliado.
				loadCombos ();
				setInteractable ();
				if (_tipoFormulario == "Credencial") {
					txtVigenciaDesdeCredencial.Select ();
					txtVigenciaDesdeCredencial.ActivateInputField ();
				}
				else {
					txtApellidoTipoNroDocumento.Select ();
					txtApellidoTipoNroDocumento.ActivateInputField ();
				}
				// Enter now runs btnSiguiente_click.
				_currentEnter = 3;
			}
			else {
				// Not found: the search key is saved, every input is cleared and the key is
				// restored, so the user can create a record for it.
				if (_tipoFormulario == "Credencial") {
					string credencial = txtCredencialCredencial.text;
					string nroOrden = txtNroOrdenCredencial.text;
					setControlsEmpty ();
					txtCredencialCredencial.text = credencial;
					txtNroOrdenCredencial.text = nroOrden;
				}
				else {
					int cboTipoDocumento = cboTipoDocumentoTipoNroDocumento.value;
					string nroDocumento = txtDocumentoTipoNroDocumento.text;
					setControlsEmpty ();
					cboTipoDocumentoTipoNroDocumento.value = cboTipoDocumento;
					// The restored index only appears on screen after RefreshShownValue.
					cboTipoDocumentoTipoNroDocumento.RefreshShownValue ();
					txtDocumentoTipoNroDocumento.text = nroDocumento;
				}
				// Enter now confirms creation, the same as pressing the message box's create
				// button.
				_currentEnter = 4;
				pnlMsgBox.SetActive (true);
				pnlSombra.SetActive (true);
				pnlMenuDisabled.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Unnamed line; no comment needed.
	/// </summary>
	private void provincias_Ok (string results) {
		Debug.Log("Fin provincias " + DateTime.Now.ToString("ss:fffff"));
		// The province dropdowns are rebuilt in list order, so an index equals a list position.
		_provinciasListResult = JsonConvert.DeserializeObject<provinciasListResult> (results);
		cboProvinciaCredencial.options.Clear ();
		cboProvinciaTipoNroDocumento.options.Clear ();
		int provincia = -1;
		// When _id is non-zero, the afiliado's province is selected by id. No match, an error code
		// or an empty list falls back to index 0.
		if (_provinciasListResult.ErrorCode == 0 && _provinciasListResult.provincias.Count > 0) {
			for (int i = 0; i < _provinciasListResult.provincias.Count; i++) {
				cboProvinciaCredencial.options.Add (new Dropdown.OptionData (_provinciasListResult.provincias [i].descripcionProvincia));
				cboProvinciaTipoNroDocumento.options.Add (new Dropdown.OptionData (_provinciasListResult.provincias [i].descripcionProvincia));
				if (_id != 0) {
					if (_provinciasListResult.provincias [i].id == _afiliadoResult.afiliado.provincia.id) {
						provincia = i;
					}
				}
			}
		}
		if (provincia == -1) {
			provincia = 0;
		}
		cboProvinciaCredencial.value = provincia;
		cboProvinciaTipoNroDocumento.value = provincia;
		cboProvinciaCredencial.RefreshShownValue ();
		cboProvinciaTipoNroDocumento.RefreshShownValue ();

		// Option order defines the sex mapping that getFieldsValues uses: index 0 is 'M' and index
		// 1 is 'F'.
		cboSexoCredencial.options.Clear ();
		cboSexoTipoNroDocumento.options.Clear ();
		cboSexoCredencial.options.Add (new Dropdown.OptionData ("MASCULINO"));
		cboSexoCredencial.options.Add (new Dropdown.OptionData ("FEMENINO"));
		cboSexoTipoNroDocumento.options.Add (new Dropdown.OptionData ("MASCULINO"));
		cboSexoTipoNroDocumento.options.Add (new Dropdown.OptionData ("FEMENINO"));
		cboSexoCredencial.value = 0;
		cboSexoTipoNroDocumento.value = 0;
		// Only a found afiliado whose sexo is 'F' moves the selection to index 1.
		if (_id != 0) {
			if (_afiliadoResult.afiliado.sexo == 'F') {
				cboSexoCredencial.value = 1;
				cboSexoTipoNroDocumento.value = 1;
			}
		}
		cboSexoCredencial.RefreshShownValue ();
		cboSexoTipoNroDocumento.RefreshShownValue ();
		Debug.Log("Inicio Tipos Documentos " + DateTime.Now.ToString("ss:fffff"));
		// Chains the second request, so document types always load after provinces and sex are
		// set.
		restAccess.POST ("/TiposDocumentos", null, tiposDocumentos_Ok, null);
	}

	private void tiposDocumentos_Ok (string results) {
		Debug.Log("Fin Tipos Documentos " + DateTime.Now.ToString("ss:fffff"));
		// The document type dropdowns are rebuilt in list order and preselected by the afiliado's
		// id, with the same fallback to index 0 as provinces.
		_tiposDocumentosListResult = JsonConvert.DeserializeObject<tiposDocumentosListResult> (results);
		cboTipoDocumentoCredencial.options.Clear ();
		cboTipoDocumentoTipoNroDocumento.options.Clear ();
		int tipoDocumento = -1;
		if (_tiposDocumentosListResult.ErrorCode == 0 && _tiposDocumentosListResult.tiposDocumentos.Count > 0) {
			for (int i = 0; i < _tiposDocumentosListResult.tiposDocumentos.Count; i++) {
				cboTipoDocumentoCredencial.options.Add (new Dropdown.OptionData (_tiposDocumentosListResult.tiposDocumentos [i].descripcionTipoDocumento));
				cboTipoDocumentoTipoNroDocumento.options.Add (new Dropdown.OptionData (_tiposDocumentosListResult.tiposDocumentos [i].descripcionTipoDocumento));
				if (_id != 0) {
					if (_tiposDocumentosListResult.tiposDocumentos [i].id == _afiliadoResult.afiliado.tipoDocumento.id) {
						tipoDocumento = i;
					}
				}
			}
		}
		if (tipoDocumento == -1) {
			tipoDocumento = 0;
		}
		cboTipoDocumentoCredencial.value = tipoDocumento;
		cboTipoDocumentoTipoNroDocumento.value = tipoDocumento;
		cboTipoDocumentoCredencial.RefreshShownValue ();
		cboTipoDocumentoTipoNroDocumento.RefreshShownValue ();

		//Obtengo los valores que uso internamente
		if (_isUpdatingCombo) {
			_isUpdatingCombo = false;
		}
		else {
			// For a found afiliado the form now holds every selection, including province and
			// document type, so it is copied into _afiliado.
			if (_id != 0) {
				getFieldsValues ();
			}
			// The screen is shown here, after both lists have arrived, so it appears with its
			// dropdowns filled.
			pnlCaller.SetActive (false);
			pnlActual.SetActive (true);
			// Only credential mode sets focus here; EnterForm and btnRestablecer_click set the
			// document mode focus before the chain starts.
			if (_tipoFormulario == "Credencial") {
				txtCredencialCredencial.Select ();
				txtCredencialCredencial.ActivateInputField ();
			}
		}
	}
}
