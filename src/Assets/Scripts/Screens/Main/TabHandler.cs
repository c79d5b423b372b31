using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// Tab moves focus through _childs in list order and Shift+Tab moves backwards, wrapping at both
/// ends.
/// </summary>
public class TabHandler : MonoBehaviour {

    private EventSystem _eventSystem;
    private GameObject _currentControl;
    public List<GameObject> _childs;

    public void setFocus(GameObject controlToFocus)
    {
        _currentControl = controlToFocus;
        _eventSystem.SetSelectedGameObject(controlToFocus);
    }

    public void Start()
    {
        _eventSystem = EventSystem.current;

        _currentControl = null;

        // An empty list leaves nothing selected and Tab never finds a match.
        if (_childs.Count > 0)
        {
            _currentControl = _childs[0];

            _eventSystem.SetSelectedGameObject(_currentControl);

            InputField selectableControl = _currentControl.GetComponent<InputField>();
            if (selectableControl != null)
            {
                selectableControl.Select();
                selectableControl.ActivateInputField();
            }
        }

    }

    void Update()
    {

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Tab is ignored when nothing is selected or when the selection has no Selectable.
            if (_eventSystem.currentSelectedGameObject != null)
            {
                if (_eventSystem.currentSelectedGameObject.GetComponent<Selectable>() != null)
                {


                    _currentControl = _eventSystem.currentSelectedGameObject;

                    // Focus inside a composite control sits on its child named "InputField".
                    // Stepping up to the parent lets the list lookup find it.
                    if(_currentControl.name== "InputField")
                    {
                        _currentControl= _currentControl.transform.parent.gameObject;
                    }

                    GameObject goNext = (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) ? findPreviousSibling() : findNextSibling();

                    if (goNext != null)
                    {
                        _currentControl = goNext;


                        // A control whose name starts with "uidd" is focused through its
                        // "InputField" child. That child must exist, or Find gives null and
                        // .gameObject throws.
                        if (goNext.name.StartsWith("uidd"))
                        {
                            goNext = goNext.GetComponent<RectTransform>().Find("InputField").gameObject;
                        }

                        _eventSystem.SetSelectedGameObject(goNext);

                        InputField selectableControl = goNext.GetComponent<InputField>();
                        if(selectableControl!=null)
                        {
                            selectableControl.Select();
                            selectableControl.ActivateInputField();
                        }
                    }
                }
            }

        }

    }

    private GameObject findNextSibling()
    {
        for (int i = 0; i < _childs.Count; i++)
        {
            // This matches by name, not reference, so duplicate names resolve to the first match.
            // Backwards, they resolve to the last.
            if (_childs[i].name == _currentControl.name)
            {
                if (i < _childs.Count-1)
                {
                    return _childs[i+1];
                }
                else
                {
                    return _childs[0];
                }
            }
        }

        // Returns null when the current control is not in the list, and Tab then does nothing.
        return null;
    }

    private GameObject findPreviousSibling()
    {
        for (int i = _childs.Count-1; i >= 0; i--)
        {
            if (_childs[i].name == _currentControl.name)
            {
                if ( i>0)
                {
                    return _childs[i-1];
                }
                else
                {
                    return _childs[_childs.Count-1];
                }
            }
        }

        return null;
    }

}
