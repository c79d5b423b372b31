/*
 * Shows one order's scanned document images and lets the user change the order's state. EnterForm
 * starts a chain of callbacks. The state list is fetched and the state dropdown is filled
 * according to the user's role. The order data and side forms are then shown, the document list is
 * fetched, and the front and back images of the selected document are downloaded one after the
 * other. setOrden must supply the order before EnterForm, since every later step reads it; saving
 * posts the chosen state and then an audit record, and returns to the calling panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

using LCPrinter;

using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Implements IClearMemory. clearMemory drops the order and the document list and resets the
/// selected document to -1; orden_Updated calls it after a save.
/// </summary>
public class VisualizarOrden : MonoBehaviour, IClearMemory
{
    /// <summary>
    /// Front and back images share one view area and only one is active at a time. Zoom and
    /// rotation change both, so switching sides keeps the same size and angle.
    /// </summary>
    public UnityEngine.UI.Image _imageFrente, _imageDorso;
    /// <summary>
    /// Container resized together with the images on each zoom step, so it always matches the image
    /// size.
    /// </summary>
    public GameObject _content;
    /// <summary>
    /// pnlActual is this screen and pnlCaller is the panel it returns to. Entering hides pnlMenu
    /// and shows mnuDisabled; leaving reverses both and swaps pnlActual for pnlCaller.
    /// </summary>
    public GameObject pnlActual, pnlCaller, pnlMenu, mnuDisabled;
    public Text txtZoom;
    public GameObject pnlInfo, pnlHistoria;
    public Text txtAfiliado1, txtAfiliado2, txtMedico1, txtMedico2, txtEntidad1, txtEntidad2, txtObraSocial1, txtObraSocial2;
    public Sprite spriteNoImage;

    /// <summary>
    /// Options are built in estadoTransacciones_Ok. The selected index also selects the state to
    /// save from the parallel list _estadoTransaccionesList.
    /// </summary>
    public Dropdown cboEstado;
    public Button btnGrabarYSalir;
    public Button[] btnDocumentos;

    public UnityEngine.Color colorSelected;
    public UnityEngine.Color colorUnSelected;

    /// <summary>
    /// Its value is sent as exportada when saving. It is set from the stored order under _setting,
    /// and onChkExportada keeps it in line.
    /// </summary>
    public Toggle chkExportacion;

    private Authentication _auth;
    private Auditoria _auditoria;
    /// <summary>
    /// Raw server state list. Entries are picked by fixed positions (0, 1, 2, 3, 4 and the last)
    /// when the dropdown is built.
    /// </summary>
    private estadoTransaccionesListResult _estadoTransaccionesListResult;
    /// <summary>
    /// Parallel to cboEstado.options: entry i is the state saved when option i is chosen. Every
    /// option added must be matched by exactly one Add here, in the same order, or saving stores
    /// the wrong state.
    /// </summary>
    private estadoTransaccionesList _estadoTransaccionesList;
    private ordenResult _ordenResult;
    private transaccionesDocumentosListResult _transaccionesDocumentosListResult;
    private RESTAccess restAccess;
    private IngresoOrden3 _ingresoOrden3;
    private OrdenConsulta _ordenConsulta;
    private Historial _historial;

    bool isFrente = true;
    /// <summary>
    /// currentDegrees cycles 0, -90, -180, -270 and back to 0 in btnRotar. currentZoom runs from 0
    /// (100%) to 8 (300%) in steps of 25%.
    /// </summary>
    int currentDegrees, currentZoom;
    bool showing;
    /// <summary>
    /// Index of the AUDITADA option for the Colegio role: 1 in the three-option lists, 2 in the
    /// five-option list, and -1 until the dropdown is built.
    /// </summary>
    int currentAuditada = -1;
    /// <summary>
    /// -1 means no document is selected. Otherwise it is an index into both cboDocumentos and
    /// transaccionesDocumentos, and both download coroutines read it.
    /// </summary>
    int _currentDocumento = -1;
    /// <summary>
    /// Last sprites created by the download coroutines. They are kept so that the sprite and its
    /// texture can be destroyed when the next load replaces them.
    /// </summary>
    Sprite _spriteFrente, _spriteDorso;
    /// <summary>
    /// Number of the temporary file slot in persistentDataPath. Each coroutine's cleanup loop sets
    /// it, and the back download starts its search where the front download stopped.
    /// </summary>
    int currentFile;

    /// <summary>
    /// While true, onChkExportada returns at once, so setting the toggle from code does not rerun
    /// its correction rules.
    /// </summary>
    private bool _setting = false;

    // Start is called before the first frame update
    void Start()
    {
        // All collaborators are components on the object named MainScreen. These lookups must have
        // run before EnterForm or any button handler, because all of them use these references.
        this._auth = GameObject.Find("MainScreen").GetComponent<Authentication>();
        this._auditoria = GameObject.Find("MainScreen").GetComponent<Auditoria>();
        this._ingresoOrden3 = GameObject.Find("MainScreen").GetComponent<IngresoOrden3>();
        this._ordenConsulta = GameObject.Find("MainScreen").GetComponent<OrdenConsulta>();
        this._historial = GameObject.Find("MainScreen").GetComponent<Historial>();
        restAccess = GameObject.Find("MainScreen").GetComponent<RESTAccess>();
    }

    /// <summary>
    /// Clears the images and the selected document, then requests the states. The rest of the
    /// screen, including showing pnlActual, is built in the callback, so nothing appears until the
    /// server answers.
    /// </summary>
    public void EnterForm()
    {
        _imageFrente.sprite = null;
        _imageDorso.sprite = null;

        _currentDocumento = -1;

        loadCombos();
    }

    /// <summary>
    /// Leaves the state lists and the created sprites in place; only the order and the documents
    /// are released.
    /// </summary>
    public void clearMemory()
    {
        _currentDocumento = -1;
        _ordenResult = null;
        _transaccionesDocumentosListResult = null;
    }

    /// <summary>
    /// Must be called before EnterForm. estadoTransacciones_Ok, CheckObservations, saving and
    /// leaving all dereference this order.
    /// </summary>
    public void setOrden(ordenResult ordenResult)
    {
        _ordenResult = ordenResult;
    }

    /// <summary>
    /// The index is not used, because CheckObservations reads cboEstado.value itself.
    /// </summary>
    public void cboEstadosChange(int index)
    {
        CheckObservations();
    }

    /// <summary>
    /// The dropdown index is the document index, because documentos_readOk adds one option per
    /// document in list order. The back image follows once the front download finishes.
    /// </summary>
    public void cboDocumentosChange(int index)
    {
        _currentDocumento = index;
        _imageFrente.sprite = null;
        _imageDorso.sprite = null;
        StartCoroutine(downloadImageFrente());
    }

    /// <summary>
    /// The field is enabled only for the Colegio role with REVISAR OBSERVACIONES selected, and
    /// read-only only when neither holds. For example, a Colegio user on AUDITADA gets a disabled
    /// but writable field, while a non-Colegio user on REVISAR OBSERVACIONES gets a disabled field
    /// that still shows the text.
    /// </summary>
    private void CheckObservations()
    {
        var txtObservado = pnlActual.transform.Find("txtObservaciones").GetComponent<InputField>();

        var estado = cboEstado.options[cboEstado.value].text;
        // Matches on the option's visible text. When this option comes from the server's last
        // state, that state's description must be exactly this string for the match to hold.
        var isRevisarObservaciones = estado == "REVISAR OBSERVACIONES";

        txtObservado.enabled = isRevisarObservaciones && _auth.isColegio();
        txtObservado.readOnly = !isRevisarObservaciones && !_auth.isColegio();

        // Shows the order's current stored state description, not that of the chosen entry, and
        // empties the field whenever another state is picked.
        txtObservado.text = isRevisarObservaciones ? _ordenResult.estadoTransaccion.descripcionEstadoTransaccion : string.Empty;
    }

    /// <summary>
    /// Leaves without saving: closes the overlays, drops the images, refreshes the caller's grid
    /// with the order's unchanged state, and swaps the panels back. Unlike orden_Updated, it does
    /// not call clearMemory.
    /// </summary>
    public void btnBack()
    {
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }
        _imageFrente.sprite = null;
        _imageDorso.sprite = null;

        _auditoria.UpdateGrilla(_ordenResult.estadoTransaccion);
        pnlMenu.SetActive(true);
        mnuDisabled.SetActive(false);
        pnlActual.SetActive(false);
        pnlCaller.SetActive(true);
    }

    /// <summary>
    /// Traced case by case, the toggle always ends equal to _ordenResult.exportada. With exportada
    /// true, the second step turns it back on. With exportada false, the first step (any state but
    /// VerificadaYRechazada) or the third step turns it off.
    /// </summary>
    public void onChkExportada()
    {
        if(_setting)
        {
            return;
        }

        if (_ordenResult.estadoTransaccion.id != (int)estadoTransaccionEnum.VerificadaYRechazada)
        {
            chkExportacion.isOn = false;
        }

        if (!chkExportacion.isOn && _ordenResult.exportada)
        {
            // Already exported, can't mark it back!
            _setting = true;
            // _setting stops this reassignment from re-entering the method and reapplying the
            // rules.
            chkExportacion.isOn = true;
            _setting = false;
        }

        if (chkExportacion.isOn && !_ordenResult.exportada)
        {
            // IF checked but it's not exported yet, this variable will allow
            // nobody to uncheck it, so we must uncheck to update the entity
            chkExportacion.isOn = false;
        }
    }

    public void btnGrabar()
    {
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }
        // cboEstado.value indexes the parallel list built in estadoTransacciones_Ok. This
        // overwrites the order's state before the server answers, which is why the grid refresh in
        // orden_Updated already sees the new state.
        _ordenResult.estadoTransaccion = _estadoTransaccionesList[cboEstado.value];
        // Observations are sent only when the chosen state's id is 999; any other state sends an
        // empty string, whatever the field holds.
        var txtObservaciones = _ordenResult.estadoTransaccion.id == 999 ? pnlActual.transform.Find("txtObservaciones").GetComponent<InputField>().text : string.Empty;
        
        // Only the order id, the new state id, the observations and the toggle's value are sent.
        string json = JsonConvert.SerializeObject(new orden()
        {
            id = _ordenResult.id,
            idEstado = _ordenResult.estadoTransaccion.id,
            revisarObservaciones = txtObservaciones,
            exportada = chkExportacion.isOn
        });

        // The audit record and leaving the screen both happen in orden_Updated, once this request
        // answers.
        restAccess.POST("/Orden/Update", json, orden_Updated);
    }

    public void btnRotar()
    {
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }
        // Sets an absolute angle rather than adding to the current one. Presses give -90, -180,
        // -270, then -360 (the same as 0), after which the counter restarts at 0 and the cycle
        // repeats.
        currentDegrees -= 90;

        RectTransform recImageFrente = _imageFrente.GetComponent<RectTransform>();
        RectTransform recImageDorso = _imageDorso.GetComponent<RectTransform>();

        switch (currentDegrees)
        {
            case -90:
                recImageFrente.rotation = Quaternion.Euler(0, 0, -90);
                recImageDorso.rotation = Quaternion.Euler(0, 0, -90);
                break;
            case -180:
                recImageFrente.rotation = Quaternion.Euler(0, 0, -180);
                recImageDorso.rotation = Quaternion.Euler(0, 0, -180);
                break;
            case -270:
                recImageFrente.rotation = Quaternion.Euler(0, 0, -270);
                recImageDorso.rotation = Quaternion.Euler(0, 0, -270);
                break;
            case -360:
                recImageFrente.rotation = Quaternion.Euler(0, 0, -360);
                recImageDorso.rotation = Quaternion.Euler(0, 0, -360);
                currentDegrees = 0;
                break;
        }
    }

    public void btnZoomMas()
    {
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }

        // Each level adds 25% to a 766x506 base. For level 1, 766 x 1.25 = 957.5 and 506 x 1.25 =
        // 632.5, stored as 957x632. At level 8 (300%) further presses do nothing.
        if (currentZoom < 8)
        {
            currentZoom++;

            RectTransform recImageFrente = _imageFrente.GetComponent<RectTransform>();
            RectTransform recImageDorso = _imageDorso.GetComponent<RectTransform>();
            RectTransform recContent = _content.GetComponent<RectTransform>();

            switch (currentZoom)
            {
                case 1:
                    recImageFrente.sizeDelta = new Vector2(957, 632);
                    recImageDorso.sizeDelta = new Vector2(957, 632);
                    recContent.sizeDelta = new Vector2(957, 632);
                    txtZoom.text = "125%";
                    break;
                case 2:
                    recImageFrente.sizeDelta = new Vector2(1150, 760);
                    recImageDorso.sizeDelta = new Vector2(1150, 760);
                    recContent.sizeDelta = new Vector2(1150, 760);
                    txtZoom.text = "150%";
                    break;
                case 3:
                    recImageFrente.sizeDelta = new Vector2(1341, 886);
                    recImageDorso.sizeDelta = new Vector2(1341, 886);
                    recContent.sizeDelta = new Vector2(1341, 886);
                    txtZoom.text = "175%";
                    break;
                case 4:
                    recImageFrente.sizeDelta = new Vector2(1532, 1012);
                    recImageDorso.sizeDelta = new Vector2(1532, 1012);
                    recContent.sizeDelta = new Vector2(1532, 1012);
                    txtZoom.text = "200%";
                    break;
                case 5:
                    recImageFrente.sizeDelta = new Vector2(1724, 1139);
                    recImageDorso.sizeDelta = new Vector2(1724, 1139);
                    recContent.sizeDelta = new Vector2(1724, 1139);
                    txtZoom.text = "225%";
                    break;
                case 6:
                    recImageFrente.sizeDelta = new Vector2(1915, 1265);
                    recImageDorso.sizeDelta = new Vector2(1915, 1265);
                    recContent.sizeDelta = new Vector2(1915, 1265);
                    txtZoom.text = "250%";
                    break;
                case 7:
                    recImageFrente.sizeDelta = new Vector2(2108, 1393);
                    recImageDorso.sizeDelta = new Vector2(2108, 1393);
                    recContent.sizeDelta = new Vector2(2108, 1393);
                    txtZoom.text = "275%";
                    break;
                case 8:
                    recImageFrente.sizeDelta = new Vector2(2298, 1519);
                    recImageDorso.sizeDelta = new Vector2(2298, 1519);
                    recContent.sizeDelta = new Vector2(2298, 1519);
                    txtZoom.text = "300%";
                    break;
            }
        }
    }

    public void btnZoomMenos()
    {
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }

        // Steps back one level and applies that level's sizes. At level 0 nothing changes, and
        // case 1 is the only place that sets the 100% size of 766x506.
        if (currentZoom > 0)
        {

            RectTransform recImageFrente = _imageFrente.GetComponent<RectTransform>();
            RectTransform recImageDorso = _imageDorso.GetComponent<RectTransform>();
            RectTransform recContent = _content.GetComponent<RectTransform>();

            switch (currentZoom)
            {
                case 1:
                    currentZoom = 0;
                    recImageFrente.sizeDelta = new Vector2(766, 506);
                    recImageDorso.sizeDelta = new Vector2(766, 506);
                    recContent.sizeDelta = new Vector2(766, 506);
                    txtZoom.text = "100%";
                    break;
                case 2:
                    currentZoom = 1;
                    recImageFrente.sizeDelta = new Vector2(957, 632);
                    recImageDorso.sizeDelta = new Vector2(957, 632);
                    recContent.sizeDelta = new Vector2(957, 632);
                    txtZoom.text = "125%";
                    break;
                case 3:
                    currentZoom = 2;
                    recImageFrente.sizeDelta = new Vector2(1150, 760);
                    recImageDorso.sizeDelta = new Vector2(1150, 760);
                    recContent.sizeDelta = new Vector2(1150, 760);
                    txtZoom.text = "150%";
                    break;
                case 4:
                    currentZoom = 3;
                    recImageFrente.sizeDelta = new Vector2(1341, 886);
                    recImageDorso.sizeDelta = new Vector2(1341, 886);
                    recContent.sizeDelta = new Vector2(1341, 886);
                    txtZoom.text = "175%";
                    break;
                case 5:
                    currentZoom = 4;
                    recImageFrente.sizeDelta = new Vector2(1532, 1012);
                    recImageDorso.sizeDelta = new Vector2(1532, 1012);
                    recContent.sizeDelta = new Vector2(1532, 1012);
                    txtZoom.text = "200%";
                    break;
                case 6:
                    currentZoom = 5;
                    recImageFrente.sizeDelta = new Vector2(1724, 1139);
                    recImageDorso.sizeDelta = new Vector2(1724, 1139);
                    recContent.sizeDelta = new Vector2(1724, 1139);
                    txtZoom.text = "225%";
                    break;
                case 7:
                    currentZoom = 6;
                    recImageFrente.sizeDelta = new Vector2(1915, 1265);
                    recImageDorso.sizeDelta = new Vector2(1915, 1265);
                    recContent.sizeDelta = new Vector2(1915, 1265);
                    txtZoom.text = "250%";
                    break;
                case 8:
                    currentZoom = 7;
                    recImageFrente.sizeDelta = new Vector2(2108, 1393);
                    recImageDorso.sizeDelta = new Vector2(2108, 1393);
                    recContent.sizeDelta = new Vector2(2108, 1393);
                    txtZoom.text = "275%";
                    break;
            }
        }
    }

    public void btnFrente()
    {
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }

        // Only switches which image object is active; both sprites stay loaded, so no download is
        // repeated.
        _imageFrente.gameObject.SetActive(true);
        _imageDorso.gameObject.SetActive(false);
    }

    public void btnDorso()
    {
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }

        _imageFrente.gameObject.SetActive(false);
        _imageDorso.gameObject.SetActive(true);
    }

    /// <summary>
    /// Info and history panels are exclusive: opening one closes the other, and a second press
    /// closes the open one.
    /// </summary>
    public void btnInfo()
    {
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }
        else
        {
            pnlInfo.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Mirror of btnInfo with the two panels swapped.
    /// </summary>
    public void btnHistoria()
    {
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }
        else
        {
            pnlHistoria.gameObject.SetActive(true);
        }
    }

    public void btnImprimir()
    {
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }

        // Sin documentos, o con la imagen todavia bajando, no hay nada que imprimir
        if (_imageFrente.sprite == null)
            return;

        // Prints only the front image, encoded as PNG from the sprite's texture; the back image is
        // never printed.
        Print.PrintTexture(_imageFrente.sprite.texture.EncodeToPNG(), 1, null);
    }

    public void btnReimprimirOriginal()
    {
        if (pnlHistoria.activeSelf)
        {
            pnlHistoria.gameObject.SetActive(false);
        }
        if (pnlInfo.activeSelf)
        {
            pnlInfo.gameObject.SetActive(false);
        }

        // Hands the same order instance to IngresoOrden3 with this panel as its caller, so that
        // form can return here.
        _ingresoOrden3.setOrden(_ordenResult);
        _ingresoOrden3.pnlCaller = pnlActual;
        _ingresoOrden3.EnterForm(true);
    }

    private void loadCombos()
    {
        // Starts the build chain; the answer goes to estadoTransacciones_Ok, which finishes the
        // screen.
        restAccess.POST("/EstadoTransacciones", null, estadoTransacciones_Ok);
    }

    /// <summary>
    /// Builds the state dropdown for the user's role from the server list, then fills the rest of
    /// the screen and requests the documents. pos is the option to preselect. If no branch sets it,
    /// because of an error code or a role and state with no entries, the order's own state becomes
    /// the only option.
    /// </summary>
    private void estadoTransacciones_Ok(string results)
    {
        _estadoTransaccionesList = null;
        _estadoTransaccionesList = new estadoTransaccionesList();
        // Entries are taken by position below, so branches that read index 4 need at least five
        // states in the answer.
        _estadoTransaccionesListResult = JsonConvert.DeserializeObject<estadoTransaccionesListResult>(results);
        // The options and the parallel list both start empty here, and every branch below appends
        // to both in the same order.
        cboEstado.options.Clear();

        int pos = -1;
        if (_estadoTransaccionesListResult.ErrorCode == 0)
        {
            // Colegio users get several target states: three options for the two pending states
            // and five options for the states listed further down.
            if (_auth.isColegio())
            {
                if (_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.OrdenVerificadaSinImagenes)
                {
                    cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE SIN IMAGEN"));
                    cboEstado.options.Add(new Dropdown.OptionData("AUDITADA"));
                    cboEstado.options.Add(new Dropdown.OptionData(_estadoTransaccionesListResult.estadoTransacciones[(_estadoTransaccionesListResult.estadoTransacciones.Count - 1)].descripcionEstadoTransaccion));

                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[0]); // Sin imagen
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[2]); // Auditada
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[_estadoTransaccionesListResult.estadoTransacciones.Count - 1]); // Revisar observaciones

                    pos = 0;
                    currentAuditada = 1;
                }
                if (_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.ImagenesCargadas)
                {
                    cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE CON IMAGEN"));
                    cboEstado.options.Add(new Dropdown.OptionData("AUDITADA"));
                    cboEstado.options.Add(new Dropdown.OptionData(_estadoTransaccionesListResult.estadoTransacciones[(_estadoTransaccionesListResult.estadoTransacciones.Count - 1)].descripcionEstadoTransaccion));

                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[4]); // Con imagen
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[2]); // Auditada
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[_estadoTransaccionesListResult.estadoTransacciones.Count - 1]); // Revisar observaciones

                    currentAuditada = 1;
                    pos = 0;
                }
                // For state 2, VerificadaYRechazada, any id above 6, or 999, the full five-option
                // list is offered.
                if ((_ordenResult.estadoTransaccion.id == 2) || (_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.VerificadaYRechazada) || (_ordenResult.estadoTransaccion.id > 6) || (_ordenResult.estadoTransaccion.id == 999))
                {
                    cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE SIN IMAGEN"));
                    cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE CON IMAGEN"));
                    cboEstado.options.Add(new Dropdown.OptionData("AUDITADA"));
                    cboEstado.options.Add(new Dropdown.OptionData("RECHAZADA"));
                    cboEstado.options.Add(new Dropdown.OptionData(_estadoTransaccionesListResult.estadoTransacciones[(_estadoTransaccionesListResult.estadoTransacciones.Count - 1)].descripcionEstadoTransaccion));

                    currentAuditada = 2;
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[0]); // Sin imagen
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[4]); // Con imagen
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[2]); // Auditada
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[1]); // Rechazada
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[_estadoTransaccionesListResult.estadoTransacciones.Count - 1]); // Revisar observaciones

                    // Preselection: ids above 6 select index 4, the last server state.
                    // VerificadaYRechazada selects 2 (AUDITADA), and id 2 selects 3 (RECHAZADA).
                    if ((_ordenResult.estadoTransaccion.id > 6) || (_ordenResult.estadoTransaccion.id == 999))
                    {
                        pos = 4;
                    }
                    else if (_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.VerificadaYRechazada)
                    {
                        pos = 2;
                    }
                    else if (_ordenResult.estadoTransaccion.id == 2)
                    {
                        pos = 3;
                    }
                }
            }
            // Medico and Entidad users get one option matching the order's state. The exception is
            // ids above 6 or 999, which offer the last server state first and PENDIENTE SIN IMAGEN
            // second, with the first preselected.
            if (_auth.isMedico() || _auth.isEntidad())
            {
                if (_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.OrdenVerificadaSinImagenes)
                {
                    cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE SIN IMAGEN"));
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[0]); // Sin Imagen
                    pos = 0;
                }
                if (_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.ImagenesCargadas)
                {
                    cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE CON IMAGEN"));
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[4]); // Con Imagen
                    pos = 0;
                }
                if (_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.VerificadaYRechazada)
                {
                    cboEstado.options.Add(new Dropdown.OptionData("AUDITADA"));
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[2]);
                    pos = 0;
                }
                if ((_ordenResult.estadoTransaccion.id == 999) || (_ordenResult.estadoTransaccion.id > 6))
                {
                    cboEstado.options.Add(new Dropdown.OptionData(_estadoTransaccionesListResult.estadoTransacciones[(_estadoTransaccionesListResult.estadoTransacciones.Count - 1)].descripcionEstadoTransaccion));
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[(_estadoTransaccionesListResult.estadoTransacciones.Count - 1)]);
                    cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE SIN IMAGEN"));
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[0]);
                    pos = 0;
                }
            }
            // Runs after the branch above. For the two pending states it discards what that branch
            // added and rebuilds both lists as the current pending state followed by ANULADA, with
            // the current state preselected. Only here does the file make the dropdown interactive
            // and show the save button.
            if (_auth.isEntidad())
            {
                if ((_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.OrdenVerificadaSinImagenes) || (_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.ImagenesCargadas))
                {
                    cboEstado.options.Clear();
                    _estadoTransaccionesList.Clear();
                    if (_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.OrdenVerificadaSinImagenes)
                    {
                        cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE SIN IMAGEN"));
                        _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[0]); // Sin Imagen
                        pos = 0;
                    }
                    if (_ordenResult.estadoTransaccion.id == (int)estadoTransaccionEnum.ImagenesCargadas )
                    {
                        cboEstado.options.Add(new Dropdown.OptionData("PENDIENTE CON IMAGEN"));
                        _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[4]); // Con Imagen
                        pos = 0;
                    }
                    cboEstado.options.Add(new Dropdown.OptionData("ANULADA"));
                    _estadoTransaccionesList.Add(_estadoTransaccionesListResult.estadoTransacciones[3]); // Anulada
                    pos = 0;

                    cboEstado.interactable = true;
                    btnGrabarYSalir.gameObject.SetActive(true);
                }
            }
        }

        if (pos == -1)
        {
            // Sin opciones para su rol (o sin estados): queda el estado actual de la orden
            cboEstado.options.Add(new Dropdown.OptionData(_ordenResult.estadoTransaccion.descripcionEstadoTransaccion));
            _estadoTransaccionesList.Add(_ordenResult.estadoTransaccion);
            pos = 0;
        }
        // Setting value selects the option. RefreshShownValue is needed because the options list
        // was changed directly.
        cboEstado.value = pos;
        cboEstado.RefreshShownValue();

        // OrdenConsulta and Historial receive the same order instance and load their own views
        // here.
        _ordenConsulta.setOrden(_ordenResult);
        _ordenConsulta.EnterForm();

        _historial.setOrden(_ordenResult);
        _historial.EnterForm();

        pnlMenu.SetActive(false);
        mnuDisabled.SetActive(true);
        pnlCaller.SetActive(false);
        pnlInfo.SetActive(false);

        _imageFrente.sprite = null;
        _imageDorso.sprite = null;

        // Assumes afiliado, medicoEfector, entidad and their nested objects are all present. A
        // missing one throws here, and the document request below is then never sent.
        txtAfiliado1.text = _ordenResult.afiliado.apellido + ", " + _ordenResult.afiliado.nombre;
        txtAfiliado2.text = _ordenResult.afiliado.tipoDocumento.descripcionTipoDocumento + " " + _ordenResult.afiliado.numeroDocumento + "     " + _ordenResult.afiliado.fechaNacimiento + "     " + _ordenResult.afiliado.sexo;
        txtMedico1.text = _ordenResult.medicoEfector.apellido + ", " + _ordenResult.medicoEfector.nombre;
        txtMedico2.text = _ordenResult.medicoEfector.numeroMatricula + "     " + _ordenResult.medicoEfector.especialidad.descripcionEspecialidad;
        txtEntidad1.text = _ordenResult.entidad.razonSocial;
        txtEntidad2.text = _ordenResult.entidad.cuit;
        txtObraSocial1.text = _ordenResult.afiliado.obraSocial.nombre;
        txtObraSocial2.text = _ordenResult.afiliado.planObraSocial.nombrePlan;

        // _setting stops onChkExportada from reacting while the toggle is aligned with the stored
        // value.
        _setting = true;

        if (_ordenResult.exportada)
            chkExportacion.isOn = true;
        else
            chkExportacion.isOn = false;

        _setting = false;

        _imageFrente.gameObject.SetActive(true);
        _imageDorso.gameObject.SetActive(false);

        isFrente = true;

        // The trimmed internal authorization number is the path key. The answer goes to
        // documentos_readOk, which starts the image downloads.
        restAccess.POST("/TransaccionDocumentos/" + _ordenResult.nroAutorizacionInterno.ToString().Trim(), null, documentos_readOk);

        pnlActual.SetActive(true);

        // Always in the first entrance
        CheckObservations();
    }

    /// <summary>
    /// Rebuilds the document dropdown as Documento 1..N, one option per entry in list order. With
    /// documents, the first is selected and its images are downloaded. With none, the dropdown is
    /// disabled and _currentDocumento keeps its value; after EnterForm that value is -1, so nothing
    /// downloads.
    /// </summary>
    private void documentos_readOk(string results)
    {
        _transaccionesDocumentosListResult = JsonConvert.DeserializeObject<transaccionesDocumentosListResult>(results);

        var cboDocumentos = pnlActual.transform.Find("cboDocumentos").GetComponent<Dropdown>();

        cboDocumentos.options.Clear();
        if (_transaccionesDocumentosListResult.transaccionesDocumentos.Count > 0)
        {
            cboDocumentos.enabled = true;
            // x starts at 1 only for the label; option x - 1 still maps to document x - 1.
            for (int x = 1; x <= (_transaccionesDocumentosListResult.transaccionesDocumentos.Count); x++)
            {
                cboDocumentos.options.Add(new Dropdown.OptionData(string.Format("Documento {0}", x)));
            }
            cboDocumentos.value = 0;
            cboDocumentos.RefreshShownValue();
            _currentDocumento = 0;
        }
        else
        {
            cboDocumentos.RefreshShownValue();
            cboDocumentos.enabled = false;
        }

        if (_currentDocumento == 0)
        {
            _imageFrente.sprite = null;
            _imageDorso.sprite = null;
            StartCoroutine(downloadImageFrente());
        }
    }

    /// <summary>
    /// Records an audit entry with the login, order id and new state, then leaves without waiting,
    /// since auditoria_Ok does nothing. clearMemory runs last because the lines before it still
    /// read the order.
    /// </summary>
    private void orden_Updated(string results)
    {
        string json = JsonConvert.SerializeObject(new auditoria()
        {
            idLogin = _auth.getLoginInfo().idLogin,
            idTransaccion = _ordenResult.id,
            idEstadoTransaccion = _ordenResult.estadoTransaccion.id
        });

        restAccess.POST("/Auditoria/Add", json, auditoria_Ok);

        _imageFrente.sprite = null;
        _imageDorso.sprite = null;

        _auditoria.UpdateGrilla(_ordenResult.estadoTransaccion);
        pnlMenu.SetActive(true);
        mnuDisabled.SetActive(false);
        pnlActual.SetActive(false);
        pnlCaller.SetActive(true);
        clearMemory();
    }
    
    private void auditoria_Ok(string result)
    {
    }

    /// <summary>
    /// Downloads the front scan of the selected document, converts it to JPG through numbered
    /// temporary files, and shows it. When it finishes, with or without success, it starts the back
    /// download, so the two downloads never overlap.
    /// </summary>
    IEnumerator downloadImageFrente()
    {
        // Frees a file slot. Numbered .tif files from 0 upward are deleted and skipped, and the
        // loop stops at the first index without a .tif, deleting that index's .jpg if present.
        // Example: with 0.tif and 1.jpg present, 0.tif is deleted, then 1.jpg is deleted and
        // currentFile ends at 1. A failed .jpg delete skips the break and moves to the next index.
        for (int i = 0; i < 1000; i++)
        {
            currentFile = i;
            if (File.Exists(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".tif"))
            {
                try
                {
                    File.Delete(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".tif");
                }
                catch (System.Exception) { }
            }
            else
            {
                if (File.Exists(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".jpg"))
                {
                    try
                    {
                        File.Delete(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".jpg");
                        break;
                    }
                    catch (System.Exception) { }
                }
                else
                {
                    break;
                }
            }
        }

        // A null or empty list shows the placeholder without any request.
        if (_transaccionesDocumentosListResult.transaccionesDocumentos != null && _transaccionesDocumentosListResult.transaccionesDocumentos.Count > 0)
        {
            string urlFrente = _transaccionesDocumentosListResult.transaccionesDocumentos[_currentDocumento].patharchivoscaneadofrente;
            // Turns the stored network-share path into a web address. The share prefix is replaced
            // by the image server's base URL, then the remaining backslashes become slashes, so a
            // stored tail sub\doc.tif ends as sub/doc.tif.
            urlFrente = urlFrente.Replace("\\\\FILESERVER.EXAMPLE\\D\\899\\", "http://images.example/ordenes/");
            urlFrente = urlFrente.Replace("\\", "/");

            // The request is polled once per frame until it is done.
            WWW wwwFrente = new WWW(urlFrente);
            while (!wwwFrente.isDone) yield return null;

            // Si la imagen no se pudo bajar, queda la imagen de "sin imagen"
            if (wwwFrente.error != null)
            {
                _imageFrente.sprite = spriteNoImage;
                StartCoroutine(downloadImageDorso());
                yield break;
            }

            // Guardado local externo.
            string pathFrente = Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".tif";
            // Raw bytes go to the slot's .tif file. System.Drawing then re-saves them as JPEG,
            // since Texture2D.LoadImage decodes only PNG and JPG.
            File.WriteAllBytes(pathFrente, wwwFrente.bytes);

            // Transformación de TIF a JPG
            Bitmap imagen = new Bitmap(pathFrente);

            // Crear e insertar imagen
            imagen.Save(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".jpg", ImageFormat.Jpeg);
            imagen.Dispose();
            // La imagen del documento anterior libera su textura y su sprite antes de crear los nuevos
            if (_spriteFrente != null) { Destroy(_spriteFrente.texture); Destroy(_spriteFrente); }
            // 4x4 is only a starting size; LoadImage resizes the texture to the decoded image.
            Texture2D loadTexture = new Texture2D(4, 4);

            byte[] bytesArchivoFrente = File.ReadAllBytes(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".jpg");

            loadTexture.LoadImage(bytesArchivoFrente);

            // The sprite covers the whole texture and has a centered pivot.
            Sprite spriteImageFrente = Sprite.Create(loadTexture, new Rect(0, 0, loadTexture.width, loadTexture.height), new Vector2(0.5f, 0.5f));

            _imageFrente.sprite = spriteImageFrente;
            // Kept so the next front load can destroy this sprite and its texture.
            _spriteFrente = spriteImageFrente;
        }
        else
        {
            // With no documents, the placeholder is shown and the back download still starts,
            // which shows the placeholder as well.
            _imageFrente.sprite = spriteNoImage;
        }

        StartCoroutine(downloadImageDorso());
    }

    /// <summary>
    /// Same steps as the front, applied to the back scan. Only downloadImageFrente starts it, and
    /// it ends the chain.
    /// </summary>
    IEnumerator downloadImageDorso()
    {
        // Starts at the index the front download used. That .tif still exists, so it is deleted
        // and the search moves on, leaving the front's .jpg in place. Example: the front used slot
        // 1, so 1.tif is removed and, if 2.tif and 2.jpg are absent, the back writes 2.tif and
        // 2.jpg.
        for (int i = currentFile; i < 1000; i++)
        {
            currentFile = i;
            if (File.Exists(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".tif"))
            {
                try
                {
                    File.Delete(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".tif");
                }
                catch (System.Exception) { }
            }
            else
            {
                if (File.Exists(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".jpg"))
                {
                    try
                    {
                        File.Delete(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".jpg");
                        break;
                    }
                    catch (System.Exception) { }
                }
                else
                {
                    break;
                }
            }
        }

        if (_transaccionesDocumentosListResult.transaccionesDocumentos != null && _transaccionesDocumentosListResult.transaccionesDocumentos.Count > 0)
        {
            string urlDorso = _transaccionesDocumentosListResult.transaccionesDocumentos[_currentDocumento].patharchivoscaneadodorso;
            urlDorso = urlDorso.Replace("\\\\FILESERVER.EXAMPLE\\D\\899\\", "http://images.example/ordenes/");
            urlDorso = urlDorso.Replace("\\", "/");

            WWW wwwDorso = new WWW(urlDorso);
            while (!wwwDorso.isDone) yield return null;

            // A failed back download shows the placeholder and ends the chain without touching the
            // previous back sprite.
            if (wwwDorso.error != null)
            {
                _imageDorso.sprite = spriteNoImage;
                yield break;
            }

            // Guardado local externo.
            string pathDorso = Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".tif";
            File.WriteAllBytes(pathDorso, wwwDorso.bytes);

            // Transformación de TIF a JPG
            Bitmap imagen = new Bitmap(pathDorso);
            imagen.Save(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".jpg", ImageFormat.Jpeg);
            imagen.Dispose();

            // Crear e insertar imagen
            if (_spriteDorso != null) { Destroy(_spriteDorso.texture); Destroy(_spriteDorso); }
            // As with the front, the old back sprite and texture are destroyed first, and
            // LoadImage resizes this 4x4 texture.
            Texture2D loadTexture = new Texture2D(4, 4);

            byte[] bytesArchivoDorso = File.ReadAllBytes(Application.persistentDataPath + "/" + currentFile.ToString().Trim() + ".jpg");

            loadTexture.LoadImage(bytesArchivoDorso);

            Sprite spriteImageDorso = Sprite.Create(loadTexture, new Rect(0, 0, loadTexture.width, loadTexture.height), new Vector2(0.5f, 0.5f));

            _imageDorso.sprite = spriteImageDorso;
            _spriteDorso = spriteImageDorso;
        }
        else
        {
            _imageDorso.sprite = spriteNoImage;
        }
    }
}
