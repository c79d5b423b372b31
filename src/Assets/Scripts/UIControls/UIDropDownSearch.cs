/*
 * Implements a searchable drop-down. Each edit of a child InputField posts the trimmed,
 * URL-escaped text to a search endpoint through the RESTAccess on "MainScreen". The reply is
 * deserialized into options, and one button row per option is laid out in a ScrollView. Clicking a
 * row writes its description into the field, stores its id, hides the list and raises
 * OnValueChanged. The _notupdate flag lets code change the field's text without starting a search
 * or clearing the selection. Init finds the children by path and is run lazily by the public
 * methods when _inputField is still null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Newtonsoft.Json;



public class UIDropDownSearch : MonoBehaviour
{
    public delegate void onValueChanged(int id);
    public event onValueChanged OnValueChanged;

    public GameObject dropDownOption;

    public string placeHolder;
    public string serviceURI;

    private InputField _inputField;
    private Text _placeHolder;
    private RectTransform _scrollView;
    private RectTransform _content;
    private Scrollbar _scrollbarVertical;
    private RESTAccess _restAccess;
    private dropDownListResult _dropDownListResult;
    private List<GameObject> _rows;
    private bool _notupdate;
    private string _selectedDescription;
    private bool _downPressed;
    private bool _activeDown;
    /// <summary>
    /// True while the options list is hidden; InputEndEdit only restores text and hides the list
    /// when it is false.
    /// </summary>
    private bool _isColapsed = true;
    /// <summary>
    /// -1 means no option is selected.
    /// </summary>
    private int _selectedId = -1;

	void Init()
    {
        _inputField = gameObject.transform.Find("InputField").GetComponent<InputField>();
        _placeHolder = gameObject.transform.Find("InputField/Placeholder").GetComponent<Text>();


        _scrollView = gameObject.transform.Find("ScrollView").GetComponent<RectTransform>();
        _content = gameObject.transform.Find("ScrollView/Viewport/Content").GetComponent<RectTransform>();
        _scrollbarVertical = gameObject.transform.Find("ScrollView/ScrollbarVertical").GetComponent<Scrollbar>();

        _inputField.onValueChanged.AddListener((i) =>
        {
            InputValueChanged();
        });

        _inputField.onEndEdit.AddListener((i) =>
        {
            InputEndEdit();
        });

        _placeHolder.text = placeHolder;

        _scrollView.gameObject.SetActive(false);
        _isColapsed = true;

        // Requests depend on a GameObject named "MainScreen" carrying a RESTAccess component.
        _restAccess = GameObject.Find("MainScreen").GetComponent<RESTAccess>();
    }

    // Update is called once per frame
    void Update()
    {
       
        // The press is only latched here; the selection moves on release, so one press and release
        // moves the selection once.
        if (Input.GetKeyDown(KeyCode.DownArrow) && _downPressed==false  && _inputField.isFocused == true && _inputField.IsInteractable() )
        {
            _downPressed = true;
        }

        if ( Input.GetKeyUp(KeyCode.DownArrow) && _downPressed == true && _inputField.isFocused == true && _inputField.IsInteractable())
        {
            _downPressed = false; 
            if (_rows != null && _rows.Count > 0)
            {
                // Marks that focus is leaving the field for the list, so the end-edit this causes
                // does not restore text or collapse the list.
                _activeDown = true;
                // A vertical scrollbar value of 1 scrolls to the top, where row 0 is.
                _scrollbarVertical.value = 1.0f;
                _rows[0].GetComponent<Button>().Select();
            }
        }
    }

    private void InputValueChanged()
    {
        if (_notupdate == false)
        {
            // Any typed change drops the previous selection, so getId returns -1 until a row is
            // clicked.
            _selectedDescription = "" ;
            _selectedId = -1;
            Populate();
        }
        _notupdate = false;
    }

    private void InputEndEdit()
    {
        if (_activeDown == false)
        {
            if (_isColapsed == false)
            {
                _notupdate = true;
                // Reverts typed text to the last chosen description, with the flag set so no
                // search starts.
                _inputField.text = _selectedDescription;
                // The list stays active for 0.1 s after editing ends before endControl hides it.
                StartCoroutine(endControl());
            }
        }
        else
        {
            _activeDown = false;
        }

    }

    private void Populate()
    {

        string inputValue = _inputField.text;

        // Clearing the field collapses the list and forgets the selection instead of searching.
        if (inputValue == "")
        {
            _isColapsed = true;
            _selectedId = -1;
            _selectedDescription = null;
            _scrollView.gameObject.SetActive(false);
            DestroyRows();
            return;
        }

        // EscapeURL encodes spaces as '+', which is rewritten so they read as spaces in a path
        // segment; " ab c " becomes "ab%20c".
        inputValue = WWW.EscapeURL(inputValue.Trim()).Replace("+", "%20");

        // Solo la respuesta del texto que sigue escrito llena la lista; una anterior que llega tarde se descarta
        string texto = _inputField.text;
		_restAccess.POST(serviceURI + "/Search/" + inputValue, null, results => { if (_inputField.text == texto) GotDataOk(results); }, GotDataError);


    }

    void GotDataOk(string results)
    {
        _dropDownListResult = JsonConvert.DeserializeObject<dropDownListResult>(results);

        // On a nonzero ErrorCode or a null option list, the rows already shown are left unchanged.
        if (_dropDownListResult.ErrorCode == 0)
        {
            if (_dropDownListResult.opciones != null)
            {

                DestroyRows();


                int rows = _dropDownListResult.opciones.Count;

                // Rows are 30 units tall, so 4 options give a content height of 120.
                _content.sizeDelta = new Vector2(_content.sizeDelta.x, rows * 30);

                for (int i = 0; i < _dropDownListResult.opciones.Count; i++)
                {
                    AddRow(i, _dropDownListResult.opciones[i].id, _dropDownListResult.opciones[i].codigo, _dropDownListResult.opciones[i].descripcion);
                }

                _scrollView.gameObject.SetActive(true); 
                _isColapsed = false;
            }
        }

    }

    void GotDataError(string results)
    {
        Debug.Log(results);
    }

    private void AddRow(int i, int id, string codigo, string descripcion)
    {
        GameObject dropDownEntry = Instantiate(dropDownOption);

        // Local scale is reset afterwards because reparenting keeps world scale by default.
        dropDownEntry.transform.SetParent(_content);
        
        dropDownEntry.transform.localScale = new Vector3(1, 1, 1);
        


		RectTransform rectDropDownEntry = dropDownEntry.GetComponent<RectTransform>();

		// Stacks rows downward: row 0 sits at 0, row 2 at -60.
		rectDropDownEntry.anchoredPosition  = new Vector2(0, -30 * i);

        // Stretches the row's right edge to the content's right edge.
        rectDropDownEntry.offsetMax = new Vector2(0, rectDropDownEntry.offsetMax.y );

        dropDownEntry.GetComponent<RectTransform>().Find("Text").GetComponent<Text>().text = descripcion;

		int index = i;
        int idReg = id;

        rectDropDownEntry.GetComponent<Button>().onClick.AddListener(
        delegate { btnOptionSelected(index, idReg); });

        // _rows must already exist; GotDataOk calls DestroyRows, which creates the list on first
        // use.
        _rows.Add(dropDownEntry);
    }

    private void btnOptionSelected(int index, int id)
    {

        // Setting the text fires onValueChanged synchronously, and that handler sees the flag and
        // skips a new search.
        _notupdate = true;

        _inputField.text = _dropDownListResult.opciones[index].descripcion;
        _notupdate = false;
        _selectedId = _dropDownListResult.opciones[index].id;
        _selectedDescription = _dropDownListResult.opciones[index].descripcion;


        _isColapsed = true;
        _scrollView.gameObject.SetActive(false);

        if (OnValueChanged != null)
        {
            OnValueChanged(_selectedId);
        }
    }
   

    private void DestroyRows()
    {
        if (_rows != null)
        {
            for (int i = 0; i < _rows.Count; i++)
            {
                // Rows are removed at once instead of at frame end, so new rows do not overlap old
                // ones.
                DestroyImmediate(_rows[i]);
            }
            _rows.Clear();
        }
        else
        {
            _rows = new List<GameObject>();
        }
    }

    IEnumerator endControl()
    {
        yield return new WaitForSeconds(0.1f);

        _scrollView.gameObject.SetActive(false);
        _isColapsed = true;
    }

    public void setText(string texto)
    {
        _notupdate = true;
        // Only the description is set; the selected id is left as it was, so setId is needed to
        // match it.
        _selectedDescription = texto;
        if (_inputField == null)
        {
            Init();
        }
        _inputField.text = texto;
        _notupdate = false;
    }


    public void setId(int id)
    {
        if (_inputField == null)
        {
            Init();
        }

        _selectedId = id;
    }

    public string getText()
    {
        if (_inputField == null)
        {
            Init();
        }

        return _selectedDescription;
    }

    public int getId()
    {
        if (_inputField == null)
        {
            Init();
        }

        // Returns -1 when nothing has been chosen since the last edit.
        return _selectedId;
    }


    public void setInteractable()
    {
        if (_inputField == null)
        {
            Init();
        }

        _inputField.interactable = true;
    }

    public void setNotInteractable()
    {
        if (_inputField == null)
        {
            Init();
        }
        _inputField.interactable = false;
    }


    public void Select()
    {
        if (_inputField == null)
        {
            Init();
        }
        _inputField.Select();
        _inputField.ActivateInputField();
    }

}
