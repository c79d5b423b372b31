/*
 * Handles login and holds the session's role for other screens. btnIngresar_click runs from the
 * button, or from Enter while the login form is up, and posts the user name and password to
 * /UserAuthentication. authentication_Ok stores the response and derives one role from its ids and
 * supervisor flag. It then swaps the login panel for the matching menus, or plays WrongLogin on a
 * non-zero ErrorCode. The getters expose that state, and Logout clears it and returns to the login
 * form.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class Authentication : MonoBehaviour
{
    private authenticationResult _authenticationResult = null;
    private RESTAccess restAccess = null;
    /// <summary>
    /// True while the login form is showing; Update reacts to Enter only then.
    /// </summary>
    private bool _isInCurrentPanel = true;
    /// <summary>
    /// Role flags; authentication_Ok leaves at most one of them true.
    /// </summary>
    private bool _isColegio = false;
    private bool _isMedico = false;
    private bool _isEntidad = false;
    private bool _isSupervisor = false;
    private string _nombre = "";
    public InputField txtUsuario;
    public InputField txtContraseña;
    public GameObject pnlActual;
    public GameObject pnlMenuGeneral;
    public Text txtUserName;
    public GameObject pnlWrong;
    public GameObject pnlMenuOperacionesFull;
    public GameObject pnlMenuOperacionesAuditoria;
    public GameObject pnlMenuExportacion;
    public GameObject pnlCaller;

    void Start()
    {
        restAccess = GameObject.Find("MainScreen").GetComponent<RESTAccess>();
    }

    void Update()
    {
        if (_isInCurrentPanel)
        {
            // Either Enter key submits the login form.
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                btnIngresar_click();
            }
        }
    }

    public void btnIngresar_click()
    {
        // The user name is trimmed and upper-cased; the password is only trimmed.
        string usuario = txtUsuario.text.Trim().ToUpper();
        string password = txtContraseña.text.Trim();

        if (usuario != "" && password != "")
        {
            string jsonNext = JsonConvert.SerializeObject(new authInfo() { usuario = usuario, password = password });
            restAccess.POST("/UserAuthentication", jsonNext, authentication_Ok, null);
        }
        else
        {
            // Empty fields play WrongLogin without sending a request. Enabling the animator and
            // calling Rebind restart the animation from its first frame on every failure.
            Animator _fadeAnimator = GameObject.Find("MainScreen/MainArea/Login/Panel").GetComponent<Animator>();
            _fadeAnimator.enabled = true;
            _fadeAnimator.Rebind();
            _fadeAnimator.Play("WrongLogin");
            txtUserName.text = "";
        }
    }

    /// <summary>
    /// Clears the roles and login data, hides the menus and returns to the login form with focus in
    /// the user field, so Update listens for Enter again.
    /// </summary>
    public void Logout()
    {
        _isColegio = false;
        _isMedico = false;
        _isEntidad = false;
        _isSupervisor = false;
        _isInCurrentPanel = true;
        _authenticationResult = null;

        pnlMenuGeneral.SetActive(false);
        pnlMenuOperacionesFull.SetActive(false);
        pnlMenuOperacionesAuditoria.SetActive(false);

        pnlCaller.SetActive(false);
        pnlActual.SetActive(true);

        txtUsuario.text = "";
        txtContraseña.text = "";
        txtUsuario.Select();
        txtUsuario.ActivateInputField();

        txtUserName.text = "";
    }

    public authenticationResult getLoginInfo()
    {
        return _authenticationResult;
    }

    public bool isColegio()
    {
        return _isColegio;
    }

    public bool isMedico()
    {
        return _isMedico;
    }

    public bool isEntidad()
    {
        return _isEntidad;
    }

    public bool isSupervisor()
    {
        return _isSupervisor;
    }

    public string nombre()
    {
        return _nombre;
    }

    //************************************************************************************************************************
    //callbacks
    private void authentication_Ok(string results)
    {
        // The response is stored before its ErrorCode is checked, so getLoginInfo returns it even
        // after a failed login.
        _authenticationResult = JsonConvert.DeserializeObject<authenticationResult>(results);
        if (_authenticationResult.ErrorCode == 0)
        {
            _nombre = _authenticationResult.nombre;
            // Roles come from the ids: both zero means colegio, a non-zero idMedico means medico,
            // and a non-zero idEntidad means entidad. Supervisor then clears the others, and
            // entidad wins when both ids are set; for example, idEntidad 5 with idMedico 9 gives
            // entidad only.
            _isColegio = _authenticationResult.idEntidad == 0 && _authenticationResult.idMedico == 0;
            _isMedico = _authenticationResult.idMedico != 0;
            _isEntidad = _authenticationResult.idEntidad != 0;
            _isSupervisor = _authenticationResult.isSupervisor;

            if (_isSupervisor)
            {
                _isMedico = false;
                _isEntidad = false;
                _isColegio = false;
            }

            if (_isEntidad)
            {
                _isMedico = false;
            }
            if (_isMedico)
            {
                _isEntidad = false;
            }

            pnlActual.SetActive(false);
            pnlCaller.SetActive(true);
            pnlMenuGeneral.SetActive(true);

            // Each role sets all three menu panels, so only its own menu stays visible.
            if (_isSupervisor)
            {
                pnlMenuOperacionesFull.SetActive(true);
                pnlMenuOperacionesAuditoria.SetActive(false);
                pnlMenuExportacion.SetActive(false);
            }
            if (_isColegio)
            {
                pnlMenuOperacionesFull.SetActive(false);
                pnlMenuOperacionesAuditoria.SetActive(false);
                pnlMenuExportacion.SetActive(true);
            }
            if (_isEntidad)
            {
                pnlMenuOperacionesFull.SetActive(true);
                pnlMenuOperacionesAuditoria.SetActive(false);
                pnlMenuExportacion.SetActive(false);
            }
            if (_isMedico)
            {
                pnlMenuOperacionesFull.SetActive(false);
                pnlMenuOperacionesAuditoria.SetActive(true);
                pnlMenuExportacion.SetActive(false);
            }

            // Leaving the login panel stops Update from resubmitting on Enter.
            _isInCurrentPanel = false;
            txtUserName.text = _authenticationResult.nombre;
        }
        else
        {
            // A non-zero ErrorCode keeps the login form up and plays WrongLogin.
            Animator _fadeAnimator = GameObject.Find("MainScreen/MainArea/Login/Panel").GetComponent<Animator>();
            _fadeAnimator.enabled = true;
            _fadeAnimator.Rebind();
            _fadeAnimator.Play("WrongLogin");
            txtUserName.text = "";
        }
    }
}
