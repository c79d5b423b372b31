/*
 * Exports filtered orders to a CSV file on the user's desktop, from a Unity form. EnterForm clears
 * the date fields and starts a chain of POST requests. Each callback (doctors, transaction states,
 * entities, health insurers) fills one dropdown and then sends the next request, and the last one
 * swaps the calling panel for this form. The search button validates the dates, converts them to
 * yyyyMMdd, maps each dropdown index back to an id in the cached list results, and posts the
 * filter. ordenes_Ok then writes the CSV and shows the end panel. The loaders and the search share
 * the cached lists, and clearMemory drops them when the user goes back.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System;
using System.IO;
using LCPrinter;


public class Exportacion : MonoBehaviour , IClearMemory{

	private ordenesListResult _ordenesListResult;
	private medicosListResult _medicosEfectoresListResult;
	private obrasSocialesListResult _obrasSocialesListResult;
	private estadoTransaccionesListResult _estadoTransaccionesListResult;
    private entidadesListResult _entidadesListResult;
	private RESTAccess restAccess;
	private Authentication _auth;
	private int _index;
	public InputField txtFechaDesde;
	public InputField txtFechaHasta;
	public Text lblFechaDesde;
	public Text lblFechaHasta;
	public Dropdown cboEstado;
    public Dropdown cboEntidad;
    public Dropdown cboMedico;
	public Dropdown cboObraSocial;
	public GameObject pnlActual;
	public GameObject pnlCaller;
	public GameObject pnlFin;
	public GameObject pnlComienzo;
    public Text mensajeArchivo;

    // Use this for initialization
    void Start () {
		// Both components must sit on the object named MainScreen, because every request and role
		// check below goes through them.
		restAccess = GameObject.Find("MainScreen").GetComponent<RESTAccess>();
		_auth = GameObject.Find("MainScreen").GetComponent<Authentication>();
    }

    public void EnterForm()
    {
		// clearAll also registers this form as the current script in menuControl before the combos
		// start loading.
		clearAll();
		// This only starts the load chain; the form becomes visible at the end of obraSocial_Ok,
		// after all four lists have arrived.
		loadCombos();
    }

	/// <summary>
	/// Drops the cached lists; the next EnterForm reloads them through the callback chain.
	/// </summary>
	public void clearMemory()
	{
		_ordenesListResult = null;
		_medicosEfectoresListResult = null;
		_obrasSocialesListResult = null;
		_estadoTransaccionesListResult = null;
        _entidadesListResult = null;
	}

	public void btnBuscar_click()
	{

		// If validation fails, nothing is posted and the bad dates keep their red labels.
		if (validateFields()) { 
            string fechaD = txtFechaDesde.text.Trim();
            string fechaH = txtFechaHasta.text.Trim();

            if (fechaD != "")
            {
                // Reorders dd/MM/yyyy into yyyyMMdd, so "05/03/2024" becomes "2024" + "03" + "05"
                // = "20240305"; validateFields requires the exact format, so the fixed substrings
                // fit.
                fechaD = fechaD.Substring(6,4) + fechaD.Substring(3, 2) + fechaD.Substring(0, 2);
            }else
            {
                // An empty start date is sent as the smallest eight-digit value, and an empty end
                // date as the largest.
                fechaD = "00000000";
            }
            if (fechaH != "")
            {
                fechaH = fechaH.Substring(6, 4) + fechaH.Substring(3, 2) + fechaH.Substring(0, 2);
            }
            else
            {
                fechaH = "99999999";
            }

            ordenBusqueda ordenBusqueda = new ordenBusqueda();

            ordenBusqueda.fechaDesde = fechaD;
            ordenBusqueda.fechaHasta = fechaH;

            // Option 0 is the fixed "TODAS" entry, sent as -1; the other options are shifted by
            // one, so value 3 maps to entidades[2].
            if (cboEntidad.value == 0)
			{
				ordenBusqueda.idEntidad = -1;
			}else
			{
				ordenBusqueda.idEntidad = _entidadesListResult.entidades[cboEntidad.value - 1].id;
			}

            if (cboEstado.value == 0)
			{
				ordenBusqueda.idEstadoTransaccion = -1;
			}else if (cboEstado.value == 1)
            {
                ordenBusqueda.idEstadoTransaccion = -2;
            }
            else if (cboEstado.value > 1)
			{
                ordenBusqueda.idEstadoTransaccion = _estadoTransaccionesListResult.estadoTransacciones[cboEstado.value - 2].id;
			}

			if (cboMedico.value == 0)
			{
				ordenBusqueda.idMedicoEfector = -1;
			}else
			{
				ordenBusqueda.idMedicoEfector = _medicosEfectoresListResult.medicos[cboMedico.value - 1].id;
			}

			if (cboObraSocial.value == 0)
			{
				ordenBusqueda.idObraSocial = -1;
			}else
			{
				ordenBusqueda.idObraSocial = _obrasSocialesListResult.obrasSociales[cboObraSocial.value - 1].id;
			}

			String jsonData = JsonConvert.SerializeObject(ordenBusqueda);
            // The start panel stays visible while the request is pending, and ordenes_Ok hides it
            // on either outcome.
            pnlComienzo.SetActive(true);
			restAccess.POST("/OrdenesExport", jsonData, ordenes_Ok, null);
		}

	}

	/// <summary>
	/// Returns to the caller and hides both this form and the result panel, so the next entry
	/// starts from the form alone.
	/// </summary>
	public void btnBack_click()
	{
		clearMemory();

		pnlFin.SetActive(false);
		pnlActual.SetActive(false);
		pnlCaller.SetActive(true);
	}

	private void clearAll()
	{
		GameObject.Find("MainScreen").GetComponent<menuControl>()._scriptActual = this; 
		txtFechaDesde.text = "";
		txtFechaHasta.text = "";
	}

	private void loadCombos()
	{
		// Non-entity users get the full doctor list; entity users get only the doctors of their
		// logged-in entity id.
		if (_auth.isEntidad() == false)
		{
			restAccess.POST("/Medicos", null, medicosEfectores_Ok, null);
		} else
		{
			Debug.Log("Inicio Medicos Entidad "+ DateTime.Now.ToString("ss:fffff"));
			restAccess.POST("/Medicos/Entidad/" + _auth.getLoginInfo().idEntidad.ToString(), null, medicosEfectores_Ok, null);
		}
		

	}

	/// <summary>
	/// An empty field passes. Both dates are always checked, even after the first fails, so each
	/// label gets its own red or black colour.
	/// </summary>
	private bool validateFields()
	{
		bool validado = true;
		if (txtFechaDesde.text != "") {
			DateTime value;
			if (!DateTime.TryParseExact (txtFechaDesde.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out value)) {
				lblFechaDesde.color = Color.red;
				validado = false;
			} else {
				lblFechaDesde.color = Color.black;
			}

		}

		if (txtFechaHasta.text != "") {
			DateTime value;
			if (!DateTime.TryParseExact (txtFechaHasta.text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out value)) {
				lblFechaHasta.color = Color.red;
				validado = false;
			} else {
				lblFechaHasta.color = Color.black;
			}
		}

		return validado;
	}

	private void medicosEfectores_Ok(string results)
	{
		Debug.Log("Fin Medicos Entidad " + DateTime.Now.ToString("ss:fffff"));
		_medicosEfectoresListResult = JsonConvert.DeserializeObject<medicosListResult>(results);

		cboMedico.options.Clear();
		cboMedico.options.Add(new Dropdown.OptionData("TODOS"));
		int selectedValue = -1;
		if (_medicosEfectoresListResult.ErrorCode == 0 && _medicosEfectoresListResult.medicos != null)
		{
			if (_medicosEfectoresListResult.medicos.Count > 0)
			{
				for (int i = 0; i < _medicosEfectoresListResult.medicos.Count; i++)
				{
					cboMedico.options.Add(new Dropdown.OptionData(_medicosEfectoresListResult.medicos[i].apellido + ", " +
						_medicosEfectoresListResult.medicos[i].nombre));

					// The loop goes on after a match, so if an id repeats, the last match is
					// selected.
					if (_auth.isMedico() && _medicosEfectoresListResult.medicos[i].id == _auth.getLoginInfo().idMedico)
					{
						selectedValue = i;
					}

				}
			}
		}

		if (selectedValue != -1)
		{
			selectedValue++;
		}

		cboMedico.value = selectedValue;
		cboMedico.RefreshShownValue();

		// A doctor user is locked to the preselected entry; everyone else can choose.
		if (_auth.isMedico() == true)
		{
			cboMedico.interactable = false;
		} else
		{
			cboMedico.interactable = true;
		}

        Debug.Log("Inicio Estado Transacciones " + DateTime.Now.ToString("ss:fffff"));
        // Chains to the transaction-state load; the next request is sent only after this response
        // arrives.
        restAccess.POST("/EstadoTransacciones", null, estadoTransacciones_Ok, null);
    }

	private void estadoTransacciones_Ok(string results)
	{
        Debug.Log("Fin Estado Transacciones " + DateTime.Now.ToString("ss:fffff"));
		_estadoTransaccionesListResult = JsonConvert.DeserializeObject<estadoTransaccionesListResult>(results);
        cboEstado.options.Clear();
		cboEstado.options.Add(new Dropdown.OptionData("TODOS"));
        // These two fixed options are why btnBuscar_click subtracts 2 for real states.
        cboEstado.options.Add(new Dropdown.OptionData("TODOS LOS RECHAZOS"));
        if (_estadoTransaccionesListResult.ErrorCode == 0 && _estadoTransaccionesListResult.estadoTransacciones != null)
		{
			if (_estadoTransaccionesListResult.estadoTransacciones.Count > 0)
			{
				for (int i = 0; i < _estadoTransaccionesListResult.estadoTransacciones.Count; i++)
				{
					cboEstado.options.Add(new Dropdown.OptionData(_estadoTransaccionesListResult.estadoTransacciones[i].descripcionEstadoTransaccion));
				}
			}
		}

		cboEstado.value = 0;
		cboEstado.RefreshShownValue();

        Debug.Log("Inicio Entidades " + DateTime.Now.ToString("ss:fffff"));
        restAccess.POST("/Entidades", null, entidades_Ok, null);

    }

    private void entidades_Ok(string results)
    {
        Debug.Log("Fin Entidades " + DateTime.Now.ToString("ss:fffff"));
        _entidadesListResult = JsonConvert.DeserializeObject<entidadesListResult>(results);
        cboEntidad.options.Clear();
        cboEntidad.options.Add(new Dropdown.OptionData("TODAS"));
        // Same preselection rule as the doctor combo, matched on the logged-in entity id and
        // shifted past "TODAS".
        int selectedValue = -1;
        if (_entidadesListResult.ErrorCode == 0 && _entidadesListResult.entidades != null)
        {
            if (_entidadesListResult.entidades.Count > 0)
            {
                for (int i = 0; i < _entidadesListResult.entidades.Count; i++)
                {
                    cboEntidad.options.Add(new Dropdown.OptionData(_entidadesListResult.entidades[i].razonSocial));

                    if (_auth.isEntidad() && _auth.getLoginInfo().idEntidad == _entidadesListResult.entidades[i].id)
                    {
                        selectedValue = i;
                    }
                }
            }
        }

        if (selectedValue != -1)
        {
            selectedValue++;
        }

        cboEntidad.value = selectedValue;
        cboEntidad.RefreshShownValue();
        // Entity users cannot change the entity filter.
        if (_auth.isEntidad() == true)
        {
            cboEntidad.interactable = false;
        }
        else
        {
            cboEntidad.interactable = true;
        }
        Debug.Log("Inicio Obras Sociales " + DateTime.Now.ToString("ss:fffff"));
        restAccess.POST("/ObrasSociales", null, obraSocial_Ok, null);
    }

    private void obraSocial_Ok(string results)
	{
        Debug.Log("Fin Obras Sociales " + DateTime.Now.ToString("ss:fffff"));
		_obrasSocialesListResult = JsonConvert.DeserializeObject<obrasSocialesListResult>(results);
        cboObraSocial.options.Clear();
		cboObraSocial.options.Add(new Dropdown.OptionData("TODAS"));
        if (_obrasSocialesListResult.ErrorCode == 0 && _obrasSocialesListResult.obrasSociales != null)
		{
			if (_obrasSocialesListResult.obrasSociales.Count > 0)
			{
				for (int i = 0; i < _obrasSocialesListResult.obrasSociales.Count; i++)
				{
					cboObraSocial.options.Add(new Dropdown.OptionData(_obrasSocialesListResult.obrasSociales[i].nombre));
				}
			}
		}

		cboObraSocial.value = 0;
		cboObraSocial.RefreshShownValue();

		// Last link of the chain: only now does the form replace the caller, with focus in the
		// start date.
		pnlCaller.SetActive(false);
		pnlActual.SetActive(true);
        txtFechaDesde.Select();
        txtFechaDesde.ActivateInputField();

    }

    /// <summary>
    /// Handles the export response: it writes one CSV row per order on success and otherwise shows
    /// the server's error message.
    /// </summary>
    private void ordenes_Ok(string results)
	{
		_ordenesListResult = JsonConvert.DeserializeObject<ordenesListResult>(results);

		if (_ordenesListResult.ErrorCode == 0 && _ordenesListResult.ordenes != null)
		{
            // Builds the path with a literal backslash separator, which matches Windows paths.
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            DateTime ahora = DateTime.Now;
            // At 14:07 on 5 March 2024 the name is "Ordenes0503-2024-1407.csv". Two exports in the
            // same minute get the same name, and StreamWriter(string) overwrites an existing file.
            string nombreArchivo = "Ordenes" + ahora.ToString("ddMM-yyyy-HHmm", CultureInfo.InvariantCulture) + ".csv";

            using (StreamWriter outputFile = new StreamWriter(path + "\\"+nombreArchivo))
            {
                // The header has 19 columns, and every row below must write the same 19 fields in
                // the same order.
                outputFile.Write("Fecha" + "," );
				outputFile.Write("Hora" + ",");
				outputFile.Write("CUIT Prestador" + ",");
				outputFile.Write("Prestador" + ",");
				outputFile.Write("Apellido Afiliado" + ",");
				outputFile.Write("Nombre Afiliado" + ",");
				outputFile.Write("Tipo Documento" + ",");
				outputFile.Write("Numero Documento" + ",");
				outputFile.Write("Obra Social" + ",");
				outputFile.Write("Plan Obra Social" + ",");
				outputFile.Write("Nro Autorizacion Colegio" + ",");
				outputFile.Write("Nro Autorizacion OS" + ",");
				outputFile.Write("Apellido Efector" + ",");
                outputFile.Write("Nombre Efector" + ",");
                outputFile.Write("Matricula Efector" + ",");
				outputFile.Write("Apellido Prescriptor" + ",");
				outputFile.Write("Nombre Prescriptor" + ",");
				outputFile.Write("Matricula Prescriptor" + ",");
				outputFile.WriteLine("Estado Orden");

				for (int i = 0; i < _ordenesListResult.ordenes.Count; i++)
				{ 
					// Free-text fields go through campoCsv; dates, ids, document numbers and
					// registration numbers are written as they come.
					outputFile.Write(_ordenesListResult.ordenes[i].fecha + ",");
					outputFile.Write(_ordenesListResult.ordenes[i].hora + ",");
					outputFile.Write(_ordenesListResult.ordenes[i].entidad.cuit + ",");
					outputFile.Write(campoCsv(_ordenesListResult.ordenes[i].entidad.razonSocial) + ",");
					outputFile.Write(campoCsv(_ordenesListResult.ordenes[i].afiliado.apellido) + ",");
					outputFile.Write(campoCsv(_ordenesListResult.ordenes[i].afiliado.nombre) + ",");
					outputFile.Write(campoCsv(_ordenesListResult.ordenes[i].afiliado.tipoDocumento.descripcionTipoDocumento) + ",");
					outputFile.Write(_ordenesListResult.ordenes[i].afiliado.numeroDocumento + ",");
					outputFile.Write(campoCsv(_ordenesListResult.ordenes[i].afiliado.obraSocial.nombre) + ",");
					outputFile.Write(campoCsv(_ordenesListResult.ordenes[i].afiliado.planObraSocial.nombrePlan) + ",");
					outputFile.Write(_ordenesListResult.ordenes[i].nroAutorizacionInterno + ","); 
					outputFile.Write(_ordenesListResult.ordenes[i].nroAutorizacionObraSocial + ",");
					outputFile.Write(campoCsv(_ordenesListResult.ordenes[i].medicoEfector.apellido) + ",");
					outputFile.Write(campoCsv(_ordenesListResult.ordenes[i].medicoEfector.nombre) + ",");
					outputFile.Write(_ordenesListResult.ordenes[i].medicoEfector.numeroMatricula + ",");
					// An order without a prescriber still gets three empty cells, so the state
					// column stays last.
					if (_ordenesListResult.ordenes[i].medicoPrescriptor != null)
					{
						outputFile.Write(campoCsv(_ordenesListResult.ordenes[i].medicoPrescriptor.apellido) + ",");
						outputFile.Write(campoCsv(_ordenesListResult.ordenes[i].medicoPrescriptor.nombre) + ",");
						outputFile.Write(_ordenesListResult.ordenes[i].medicoPrescriptor.numeroMatricula + ",");
					}else
					{
						outputFile.Write("" + ",");
						outputFile.Write("" + ",");
						outputFile.Write("" + ",");
					}
					// WriteLine on the last field ends the row.
					outputFile.WriteLine(campoCsv(_ordenesListResult.ordenes[i].estadoTransaccion.descripcionEstadoTransaccion));
				}
			}
            // On success the message tells the user the file name on the desktop.
            pnlComienzo.SetActive(false);
            mensajeArchivo.text = "Localice el archivo exportado en el escritorio de su PC. El nombre es: " + nombreArchivo;
            pnlFin.SetActive(true);

        }
        else
        {
            // This branch also runs when ErrorCode is 0 but the order list is null, and then the
            // server's ErrorMessage is shown as it is.
            pnlComienzo.SetActive(false);
            mensajeArchivo.text = _ordenesListResult.ErrorMessage;
            pnlFin.SetActive(true);
        }

		// Keeps this form as the visible panel behind the result panel.
		pnlCaller.SetActive(false);
		pnlActual.SetActive(true);
	}

	// Un campo con coma o comillas va entre comillas (y sus comillas dobles), para no correr las columnas
	private string campoCsv(string valor)
	{
		// Input a"b,c becomes "a""b,c": the inner quote is doubled and the whole field is wrapped
		// in quotes. A null value is returned unchanged.
		return valor != null && (valor.Contains(",") || valor.Contains("\"")) ? "\"" + valor.Replace("\"", "\"\"") + "\"" : valor;
	}

}
