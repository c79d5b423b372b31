/*
 * Drives the side menu: menuOptionClick reads which button was selected, picks a menu group from
 * the user's role in Authentication, highlights that button's Light image, and calls a panel
 * handler. Each panel handler except scanning first calls hideAll, which clears form state and
 * deactivates every panel. It then takes the form component from the MainScreen object, stores it
 * in _scriptActual and calls EnterForm. Start must run before any click, because _auth is only set
 * there.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contract for form scripts that can discard their state; _scriptActual holds the current form as
/// this type.
/// </summary>
public interface IClearMemory
{
    void clearMemory();
}

public class menuControl : MonoBehaviour
{
    /// <summary>
    /// Found on MainScreen in Start; menuOptionClick and pnlIngresoOrden_click read it without a
    /// null check.
    /// </summary>
    Authentication _auth;

    public GameObject _pnlOrdenConsulta;
    public GameObject _pnlAuditoria;
    public GameObject _pnlIngresoOrden;
    public GameObject _pnlIngresoOrden2;
    public GameObject _pnlIngresoOrden3;
    public GameObject _pnlExportacion;

    public GameObject _mnuOperacionesFull;
    public GameObject _mnuOperacionesAuditoria;


    public Color _selectedColor;
    public Color _unselectedColor;

    /// <summary>
    /// Full hierarchy path of the highlighted Light image, so clearOptions can recolor it later; an
    /// empty string means nothing is highlighted.
    /// </summary>
    public string _lastSelectedOption = "";


    public IClearMemory _scriptActual;

    // Use this for initialization
    void Start()
    {
        _auth = GameObject.Find("MainScreen").GetComponent<Authentication>();
    }


    public void pnlAuditoria_click()
    {
        hideAll();

        Auditoria obj = GameObject.Find("MainScreen").GetComponent<Auditoria>();
        _scriptActual = obj;
        obj.EnterForm();
    }

    public void pnlIngresoOrden_click()
    {
        hideAll();
        IngresoOrden obj = GameObject.Find("MainScreen").GetComponent<IngresoOrden>();
        _scriptActual = obj;

        // The entity id from the login info is set before EnterForm, so the form already has it
        // when it enters.
        obj.setEntidad(_auth.getLoginInfo().idEntidad);
        obj.EnterForm();
       
    }


    public void pnlEscaneo_click()
    {
        // No hideAll here, so the current panel and _scriptActual stay as they are while the
        // external address opens.
        Application.OpenURL("http://scanner.example/picscan/picscan.application");
    }

    public void pnlExportacion_click()
    {
        hideAll();

        ExportacionNew obj = GameObject.Find("MainScreen").GetComponent<ExportacionNew>();
        _scriptActual = obj;
        obj.EnterForm();
    }


    public void menuOptionClick()
    {
        // The selected object's name must equal one of the case labels below; other names only
        // clear the highlight.
        string _option = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name;
        this.clearOptions();

        string _permission = "";

        //[Autorizacion] de acceso a cada menu
        if (_auth.isSupervisor()) _permission = "mnuFull";
        if (_auth.isColegio()) _permission = "mnuColegio";
        if (_auth.isEntidad()) _permission = "mnuFull";
        if (_auth.isMedico()) _permission = "mnuAuditoria";

        switch (_option)
        {
            case "ordenDeConsulta":
                // Example: group "mnuFull" with option "ordenDeConsulta" gives
                // "MainScreen/MainArea/menuPanel/mnuFull/ordenDeConsulta/Light".
                _lastSelectedOption = "MainScreen/MainArea/menuPanel/" + _permission + "/" + _option + "/Light";
                GameObject.Find(_lastSelectedOption).GetComponent<Image>().color = _selectedColor;
                pnlIngresoOrden_click();
                break;
            case "auditoria":
                _lastSelectedOption = "MainScreen/MainArea/menuPanel/" + _permission + "/" + _option + "/Light";
                GameObject.Find(_lastSelectedOption).GetComponent<Image>().color = _selectedColor;
                pnlAuditoria_click();
                break;
            case "escaneo":
                _lastSelectedOption = "MainScreen/MainArea/menuPanel/" + _permission + "/" + _option + "/Light";
                GameObject.Find(_lastSelectedOption).GetComponent<Image>().color = _selectedColor;
                pnlEscaneo_click();
                break;
            case "exportacion":
                _lastSelectedOption = "MainScreen/MainArea/menuPanel/" + _permission + "/" + _option + "/Light";
                GameObject.Find(_lastSelectedOption).GetComponent<Image>().color = _selectedColor;
                pnlExportacion_click();
                break;
            case "logout":
                // Emptied so the next clearOptions call skips the lookup.
                _lastSelectedOption = "";
                hideAll();
                _auth.Logout();
                break;
        }
    }

    public void clearOptions()
    {
        if (_lastSelectedOption != "")
        {
            GameObject.Find(_lastSelectedOption).GetComponent<Image>().color = _unselectedColor;
        }
    }

    /// <summary>
    /// Runs before a handler enters its form, so only one panel is active and stale form data is
    /// dropped.
    /// </summary>
    void hideAll()
    {
        if (_scriptActual != null)
            _scriptActual = null;

        clearMemoryAll();

        _pnlAuditoria.SetActive(false);
        _pnlOrdenConsulta.SetActive(false);
        _pnlIngresoOrden.SetActive(false);
        _pnlIngresoOrden2.SetActive(false);
        _pnlIngresoOrden3.SetActive(false);
        _pnlExportacion.SetActive(false);
    }


    /// <summary>
    /// Clears four form components on MainScreen; ExportacionNew is not among them.
    /// </summary>
    void clearMemoryAll()
    {
        GameObject.Find("MainScreen").GetComponent<Auditoria>().clearMemory();
        GameObject.Find("MainScreen").GetComponent<IngresoOrden>().clearMemory();
        GameObject.Find("MainScreen").GetComponent<IngresoOrden2>().clearMemory();
        GameObject.Find("MainScreen").GetComponent<IngresoOrden3>().clearMemory();
    }

}
